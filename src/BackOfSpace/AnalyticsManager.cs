using UnityEngine;

namespace BackOfSpace {
    /// <summary>
    /// No analytics service is connected: each event is logged.
    /// </summary>
    public class AnalyticsManager : MonoBehaviour {

        public static AnalyticsManager main;

        void Awake() {
            main = this;
        }

        public void SendEvent(AnalyticEventType _type) {
            Debug.Log("Analytics event " + _type);
        }
    }
}
