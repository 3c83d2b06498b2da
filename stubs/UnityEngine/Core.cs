// Stand-in for the Unity engine (UnityEngine), which is not rebuilt: GameObjects, components,
// transforms and coroutines as the game's scripts use them. Host runs them the way Unity's player
// loop does.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public class Object {
        internal bool destroyed;

        public virtual string name { get; set; }

        // Like Unity, an object the host destroyed compares equal to null.
        public static bool operator ==(Object a, Object b) {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) {
            return !(a == b);
        }

        /// <summary>
        /// Equals is plain reference equality here, so a destroyed object's Equals(null) is false,
        /// unlike Unity, where it compares as null.
        /// </summary>
        public override bool Equals(object other) {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

        public override string ToString() {
            return name;
        }
    }

    public class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string _name) {
            name = _name;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public T AddComponent<T>() where T : Component, new() {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            Host.Added(component);
            return component;
        }

        public T GetComponent<T>() {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>() {
            return components.OfType<T>().ToArray();
        }

        /// <summary>
        /// This stub also searches inactive children, unlike Unity, whose default
        /// GetComponentInChildren returns only components on active GameObjects.
        /// </summary>
        public T GetComponentInChildren<T>() {
            T own = GetComponent<T>();
            if (own != null) return own;
            foreach (Transform child in transform.children) {
                T found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default;
        }

        /// <summary>
        /// Waking, enabling and disabling follow the change of activeInHierarchy down the
        /// children, as in Unity.
        /// </summary>
        public void SetActive(bool value) {
            bool was = activeInHierarchy;
            activeSelf = value;
            if (was != activeInHierarchy) Host.Propagate(this, value);
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }

        public Transform transform {
            get { return gameObject.transform; }
        }

        public override string name {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>() {
            return gameObject.GetComponentInChildren<T>();
        }
    }

    public class Behaviour : Component {
        /// <summary>
        /// A plain field here: changing it calls no OnEnable or OnDisable, unlike Unity's enabled
        /// property.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) {
            Coroutine coroutine = new Coroutine(this, routine);
            Host.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine) {
            if (routine != null) routine.done = true;
        }

        public void StopAllCoroutines() {
            foreach (Coroutine coroutine in Host.coroutines) {
                if (coroutine.owner == this) coroutine.done = true;
            }
        }
    }

    public class Transform : Component {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Vector3 localEulerAngles;

        public Transform parent {
            get { return parentTransform; }
            set {
                if (parentTransform != null) parentTransform.children.Remove(this);
                parentTransform = value;
                if (value != null) value.children.Add(this);
            }
        }

        public int childCount {
            get { return children.Count; }
        }

        public Transform GetChild(int index) {
            return children[index];
        }
    }

    public class YieldInstruction {
    }

    public class WaitForSeconds : YieldInstruction {
        internal readonly float seconds;

        public WaitForSeconds(float _seconds) {
            seconds = _seconds;
        }
    }

    /// <summary>
    /// Runs its routine to the next yield: null waits a frame, WaitForSeconds waits scaled time.
    /// </summary>
    public sealed class Coroutine : YieldInstruction {
        internal readonly MonoBehaviour owner;
        private readonly IEnumerator routine;
        internal bool done;
        private int yieldedFrame;
        private float resumeTime;

        internal Coroutine(MonoBehaviour _owner, IEnumerator _routine) {
            owner = _owner;
            routine = _routine;
        }

        internal void Tick() {
            if (!done && Time.frameCount > yieldedFrame && Time.time + 0.0001f >= resumeTime) Step();
        }

        internal void Step() {
            if (!Host.Call(() => routine.MoveNext())) {
                done = true;
                return;
            }
            yieldedFrame = Time.frameCount;
            // Any yielded value other than WaitForSeconds waits one frame, so yielding a Coroutine
            // does not wait for it to finish, unlike Unity.
            WaitForSeconds wait = routine.Current as WaitForSeconds;
            resumeTime = wait == null ? 0 : Time.time + wait.seconds;
        }
    }

    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class HeaderAttribute : System.Attribute {
        public HeaderAttribute(string _header) {
        }
    }
}
