namespace BackOfSpace {
    /// <summary>
    /// A region's timing and data, set in the scene. Signals are countdowns in seconds; the drone
    /// caps bound how far drones pull the countdown toward maxSignal.
    /// </summary>
    [System.Serializable]
    public class RegionInfo {
        public int startingSignal;
        public int endingSignal;
        public int maxSignal;
        public int minDroneCap;
        public int droneCap;
        public float timerEndDelay;
        public string timerEndSoundName;
        public float satMaxData;
    }
}
