namespace BackOfSpace {
    /// <summary>
    /// One breakpoint of the drone multiplier curve, set in the scene.
    /// </summary>
    [System.Serializable]
    public class RegionBalance {
        public int dronesAtStart;
        public float multiplier;

        /// <summary>
        /// The multiplier reached at dronesAtStart drones.
        /// </summary>
        public float endMultiplier() {
            return multiplier;
        }
    }
}
