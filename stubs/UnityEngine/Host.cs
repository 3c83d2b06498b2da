// Stand-in for the Unity player itself, host-only: these members are what the engine does around
// the scripts (wake the scene, run frames, press keys, type, reset between runs). The game's
// scripts never call them; the example and the tests do.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public static class Host {
        public const float frameStep = 1f / 60f;

        /// <summary>Every log line, sound, animation and FSM event, in order.</summary>
        public static readonly List<string> log = new List<string>();

        /// <summary>Exceptions the scripts threw; Unity logs them and goes on with the frame.</summary>
        public static readonly List<Exception> errors = new List<Exception>();

        /// <summary>When set, log lines are printed as they happen.</summary>
        public static bool echo;

        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static bool sceneAwake;
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>
        /// Destroys the scene and clears time, input, log and the in-memory Steam boards.
        /// </summary>
        public static void Reset(string _dataPath) {
            foreach (Component component in components) {
                component.destroyed = true;
                component.gameObject.destroyed = true;
            }
            components.Clear();
            coroutines.Clear();
            DG.Tweening.DOTween.tweens.Clear();
            Steamworks.SteamLeaderboards.boards.Clear();
            log.Clear();
            errors.Clear();
            sceneAwake = false;
            Application.dataPath = _dataPath;
            Time.Reset();
            Input.Clear();
            Input.pending.Clear();
            Input.pendingString = "";
            QualitySettings.level = 0;
        }

        /// <summary>
        /// Wakes every active component in the order it was added, as a loaded scene does.
        /// Components added later wake at once when active, or on activation.
        /// </summary>
        public static void WakeScene() {
            sceneAwake = true;
            foreach (Component component in components.ToList()) {
                if (component.gameObject.activeInHierarchy) Activate(component);
            }
        }

        public static void Press(KeyCode _key) {
            Input.pending.Add(_key);
            if (_key == KeyCode.Return) Input.pendingString += "\n";
        }

        public static void Type(string _text) {
            Input.pendingString += _text;
        }

        /// <summary>
        /// One frame: Start where due, Update, coroutines, tweens, LateUpdate. Keys pressed and text
        /// typed before it are down during it only.
        /// </summary>
        public static void Frame() {
            Input.Begin();
            Time.Advance(frameStep);
            foreach (MonoBehaviour behaviour in Live()) {
                if (behaviour.started) continue;
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in Live()) {
                if (IsLive(behaviour)) Send(behaviour, "Update");
            }
            foreach (Coroutine coroutine in coroutines.ToList()) {
                if (IsLive(coroutine.owner)) coroutine.Tick();
            }
            coroutines.RemoveAll(c => c.done);
            DG.Tweening.DOTween.Tick();
            foreach (MonoBehaviour behaviour in Live()) {
                if (IsLive(behaviour)) Send(behaviour, "LateUpdate");
            }
            Input.Clear();
        }

        public static void Frames(float _seconds) {
            for (int i = 0; i < Mathf.RoundToInt(_seconds / frameStep); i++) Frame();
        }

        public static GameObject Find(string _name) {
            return components.Select(c => c.gameObject).FirstOrDefault(g => g.name == _name);
        }

        public static IEnumerable<T> All<T>() {
            return components.OfType<T>();
        }

        public static void Print(string _line) {
            log.Add(_line);
            if (echo) Console.WriteLine(_line);
        }

        /// <summary>
        /// Runs a script's code as Unity does: an exception is logged and the frame goes on.
        /// </summary>
        public static bool Call(Func<bool> _code) {
            try {
                return _code();
            }
            catch (Exception e) {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                errors.Add(e);
                Print("Exception: " + e);
                return false;
            }
        }

        internal static void Added(Component _component) {
            components.Add(_component);
            if (sceneAwake && _component is MonoBehaviour && _component.gameObject.activeInHierarchy) Activate(_component);
        }

        internal static void Propagate(GameObject _gameObject, bool _active) {
            foreach (Component component in _gameObject.components.ToList()) {
                if (_active) Activate(component);
                else if (component is MonoBehaviour behaviour && behaviour.awoken) {
                    if (behaviour.enabled) Send(behaviour, "OnDisable");
                    behaviour.StopAllCoroutines();
                }
            }
            foreach (Transform child in _gameObject.transform.children.ToList()) {
                if (child.gameObject.activeSelf) Propagate(child.gameObject, _active);
            }
        }

        private static void Activate(Component _component) {
            if (!sceneAwake || !(_component is MonoBehaviour behaviour)) return;
            if (!behaviour.awoken) {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            if (behaviour.enabled) Send(behaviour, "OnEnable");
        }

        private static List<MonoBehaviour> Live() {
            return components.OfType<MonoBehaviour>().Where(IsLive).ToList();
        }

        private static bool IsLive(MonoBehaviour _behaviour) {
            return !_behaviour.destroyed && _behaviour.awoken && _behaviour.enabled && _behaviour.gameObject.activeInHierarchy;
        }

        private static void Send(MonoBehaviour _behaviour, string _message) {
            Type type = _behaviour.GetType();
            if (!messages.TryGetValue((type, _message), out MethodInfo method)) {
                for (Type t = type; t != null && method == null; t = t.BaseType) {
                    method = t.GetMethod(_message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
                }
                messages[(type, _message)] = method;
            }
            if (method != null) Call(() => {
                method.Invoke(_behaviour, null);
                return true;
            });
        }
    }
}
