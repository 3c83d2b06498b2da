using UnityEngine;

namespace BackOfSpace {
    /// <summary>
    /// How a region shows in the menu: its name and its completion chips' material and colours.
    /// </summary>
    [System.Serializable]
    public class RegionColors {
        public string regionName;
        public Material chipMaterial;
        public Color startChipColor;
        public Color endChipColor;
        public Color startFadeColor;
        public Color endFadeColor;
    }
}
