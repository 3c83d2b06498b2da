using System.Collections.Generic;
using UnityEngine;

namespace BackOfSpace {
    /// <summary>
    /// Prices and per-region settings, set in the scene. regionInfos and regionColors hold one
    /// entry per region CSV, in the same order.
    /// </summary>
    public class DataManager : MonoBehaviour {

        public float dronePrice;
        public float terrabytePrice;

        public List<RegionInfo> regionInfos = new List<RegionInfo>();
        public List<RegionColors> regionColors = new List<RegionColors>();
        public Material goldChipMaterial;

        public static DataManager main;

        void Awake() {
            main = this;
        }

        /// <summary>
        /// Two digits on each side of the point, as the timer shows it: 4.5 gives "04.50".
        /// </summary>
        public static string FormatFloat00(float _value) {
            return _value.ToString("00.00");
        }
    }
}
