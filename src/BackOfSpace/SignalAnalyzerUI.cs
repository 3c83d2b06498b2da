using UnityEngine;

namespace BackOfSpace {
    /// <summary>
    /// The utility belt's signal bar: its x scale is the share of maxSignal left, and the mark
    /// stands where answers stop taking full data. GameManager.Awake sets main.
    /// </summary>
    public class SignalAnalyzerUI : MonoBehaviour {

        public Transform bar;
        public Transform fullDataMark;

        private float maxSignal;

        public static SignalAnalyzerUI main;

        /// <summary>
        /// GameManager gives full data while the signal left is at least signal - maxTime, which
        /// is curSignal - maxTime when a target starts.
        /// </summary>
        public void Init(float _maxSignal, float _curSignal, float _maxTime) {
            maxSignal = _maxSignal;
            fullDataMark.localPosition = new Vector3((_curSignal - _maxTime) / maxSignal, fullDataMark.localPosition.y, fullDataMark.localPosition.z);
            UpdateBar(_curSignal);
        }

        public void UpdateBar(float _curSignal) {
            bar.localScale = new Vector3(_curSignal / maxSignal, bar.localScale.y, bar.localScale.z);
        }
    }
}
