// Stand-in for Unity's devices and renderer (UnityEngine): audio, animators, lights, renderers,
// materials and cameras are not rebuilt. They keep what they are told, and audio and animators
// log it.
namespace UnityEngine {
    public class AudioClip : Object {
    }

    public class AudioSource : Behaviour {
        public float pitch = 1f;
        public float volume = 1f;
        public bool loop;
        public AudioClip clip;

        public bool isPlaying { get; private set; }

        public void Play() {
            isPlaying = true;
            Host.Print($"sound {clip} pitch {pitch:0.00} volume {volume:0.00}{(loop ? " loop" : "")}");
        }

        public void PlayOneShot(AudioClip _clip, float _volumeScale = 1f) {
            isPlaying = true;
            Host.Print($"sound {_clip} pitch {pitch:0.00} volume {volume * _volumeScale:0.00}");
        }

        public void Stop() {
            isPlaying = false;
        }
    }

    public class Animator : Behaviour {
        public float speed = 1f;
        public string state;

        public void Play(string _stateName, int _layer = -1) {
            state = _stateName;
            Host.Print($"anim {name} {_stateName}");
        }
    }

    public class Light : Behaviour {
        public float intensity = 1f;
    }

    public class Material : Object {
        public Color color = Color.white;

        public Material() {
        }

        public Material(Material _source) {
            name = _source.name;
            color = _source.color;
        }
    }

    /// <summary>
    /// Like Unity, reading material gives this renderer its own copy of a shared material.
    /// </summary>
    public class Renderer : Component {
        public bool enabled = true;
        private Material current;
        private bool own;

        public Material material {
            get {
                if (!own && current != null) current = new Material(current);
                own = true;
                return current;
            }
            set {
                current = value;
                own = false;
            }
        }
    }

    public class MeshRenderer : Renderer {
    }

    public class Camera : Behaviour {
        public static Camera main {
            get { return System.Linq.Enumerable.FirstOrDefault(Host.All<Camera>()); }
        }
    }
}
