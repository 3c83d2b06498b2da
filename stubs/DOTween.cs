// Stand-in for DOTween (DG.Tweening), which no registry serves: a small working replacement for
// the one tween the scripts use. DOScaleX eases localScale.x to its end value over the duration,
// frame by frame in scaled time; Kill stops it.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {
    public class Tweener {
        internal Transform target;
        internal float from;
        internal float to;
        internal float duration;
        internal float elapsed;

        public void Kill() {
            DOTween.tweens.Remove(this);
        }
    }

    public static class DOTween {
        internal static readonly List<Tweener> tweens = new List<Tweener>();

        /// <summary>Run by Host once a frame; the ease is DOTween's default, out-quad.</summary>
        internal static void Tick() {
            foreach (Tweener tween in tweens.ToArray()) {
                tween.elapsed += Time.deltaTime;
                float t = Mathf.Clamp(tween.elapsed / tween.duration, 0f, 1f);
                Vector3 scale = tween.target.localScale;
                scale.x = Mathf.Lerp(tween.from, tween.to, 1 - (1 - t) * (1 - t));
                tween.target.localScale = scale;
                if (t >= 1) tweens.Remove(tween);
            }
        }
    }

    public static class ShortcutExtensions {
        public static Tweener DOScaleX(this Transform _target, float _endValue, float _duration) {
            Tweener tween = new Tweener { target = _target, from = _target.localScale.x, to = _endValue, duration = _duration };
            DOTween.tweens.Add(tween);
            return tween;
        }
    }
}
