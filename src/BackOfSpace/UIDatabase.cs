using UnityEngine;

namespace BackOfSpace {
    /// <summary>
    /// The database terminal. While its GameObject is active, the menu's arrows don't browse
    /// regions.
    /// </summary>
    public class UIDatabase : MonoBehaviour {

        public static UIDatabase main;

        void Awake() {
            main = this;
        }
    }
}
