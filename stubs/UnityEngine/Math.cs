// Stand-in for Unity's maths types (UnityEngine): Mathf, Random with Unity's range rules,
// Vector3, Color, Color32 and AnimationCurve.
using System.Collections.Generic;

namespace UnityEngine {
    public static class Mathf {
        public static float Lerp(float a, float b, float t) {
            return a + (b - a) * Clamp(t, 0f, 1f);
        }

        public static float Clamp(float value, float min, float max) {
            return value < min ? min : value > max ? max : value;
        }

        public static int Clamp(int value, int min, int max) {
            return value < min ? min : value > max ? max : value;
        }

        public static float Pow(float f, float p) {
            return (float)System.Math.Pow(f, p);
        }

        public static float Abs(float f) {
            return System.Math.Abs(f);
        }

        public static int RoundToInt(float f) {
            return (int)System.Math.Round(f);
        }
    }

    public static class Random {
        /// <summary>
        /// Starts from seed 0 in this stub, so runs repeat even without InitState, unlike Unity,
        /// which seeds its generator randomly at startup.
        /// </summary>
        private static System.Random generator = new System.Random(0);

        public static void InitState(int seed) {
            generator = new System.Random(seed);
        }

        /// <summary>The maximum is excluded, and min is returned when max is not above it.</summary>
        public static int Range(int min, int max) {
            return max <= min ? min : generator.Next(min, max);
        }

        /// <summary>The maximum is included.</summary>
        public static float Range(float min, float max) {
            return min + (max - min) * (generator.Next(0, (1 << 24) + 1) / (float)(1 << 24));
        }
    }

    public struct Vector3 {
        public float x;
        public float y;
        public float z;

        public Vector3(float _x, float _y, float _z) {
            x = _x;
            y = _y;
            z = _z;
        }
    }

    public struct Color {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float _r, float _g, float _b, float _a = 1f) {
            r = _r;
            g = _g;
            b = _b;
            a = _a;
        }

        public static Color green {
            get { return new Color(0, 1, 0); }
        }

        public static Color white {
            get { return new Color(1, 1, 1); }
        }

        public static Color Lerp(Color a, Color b, float t) {
            return new Color(Mathf.Lerp(a.r, b.r, t), Mathf.Lerp(a.g, b.g, t), Mathf.Lerp(a.b, b.b, t), Mathf.Lerp(a.a, b.a, t));
        }

        public static implicit operator Color(Color32 c) {
            return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        }

        public override string ToString() {
            return $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
        }
    }

    public struct Color32 {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte _r, byte _g, byte _b, byte _a) {
            r = _r;
            g = _g;
            b = _b;
            a = _a;
        }

        public static Color32 Lerp(Color32 a, Color32 b, float t) {
            return Color.Lerp(a, b, t);
        }

        public static implicit operator Color32(Color c) {
            return new Color32(Byte(c.r), Byte(c.g), Byte(c.b), Byte(c.a));
        }

        private static byte Byte(float f) {
            return (byte)Mathf.RoundToInt(Mathf.Clamp(f, 0f, 1f) * 255f);
        }
    }

    public struct Keyframe {
        public float time;
        public float value;

        public Keyframe(float _time, float _value) {
            time = _time;
            value = _value;
        }
    }

    /// <summary>Evaluates linearly between its keys and holds the end values outside them.</summary>
    public class AnimationCurve {
        private readonly List<Keyframe> keys;

        public AnimationCurve(params Keyframe[] _keys) {
            keys = new List<Keyframe>(_keys);
        }

        public float Evaluate(float t) {
            // With no keys this throws, whereas Unity's Evaluate returns 0.
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Count; i++) {
                if (t <= keys[i].time)
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, (t - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
            }
            return keys[keys.Count - 1].value;
        }
    }
}
