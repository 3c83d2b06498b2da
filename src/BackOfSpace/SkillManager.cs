using System.Collections.Generic;
using UnityEngine;

namespace BackOfSpace {
    /// <summary>
    /// The skills of a run. skipsLeft counts the answers that pass without being judged; GetNext
    /// counts it down on past zero, so it also measures the answers since the last reset.
    /// Tables are indexed by level and set in the scene.
    /// </summary>
    public class SkillManager : MonoBehaviour {

        public bool isDLActive;
        public bool isDLWindowActive;
        public bool isTVActive;
        public int skipsLeft;
        public int currentTVCorrectStroops;

        public int rfLevel = 1;
        public int dlLevel = 1;
        public int tvLevel = 1;

        [Header("Demon's Leverage")]
        public List<float> dlChancePerLevel = new List<float>();
        public List<float> dlDurationPerLevel = new List<float>();
        public List<int> dlSkipsPerLevel = new List<int>();

        [Header("Tunnel Vision")]
        public List<int> tvStroopsNeededPerLevel = new List<int>();
        public List<int> tvSkipsPerLevel = new List<int>();

        public static SkillManager main;

        void Awake() {
            main = this;
        }

        /// <summary>
        /// The RF window is RythmicFeelManager's own state.
        /// </summary>
        public bool isRFActive {
            get { return RythmicFeelManager.main.isRFActive; }
        }

        /// <summary>
        /// In percent.
        /// </summary>
        public float GetDLChancePerLevel() {
            return dlChancePerLevel[dlLevel];
        }

        /// <summary>
        /// In seconds: the countdown of every target while the DL window is open.
        /// </summary>
        public float GetDLDurationPerLevel() {
            return dlDurationPerLevel[dlLevel];
        }

        public void StartDL() {
            isDLActive = true;
            isDLWindowActive = true;
            skipsLeft = dlSkipsPerLevel[dlLevel];
        }

        public void TVCorrectStroop() {
            currentTVCorrectStroops++;
            if (currentTVCorrectStroops >= tvStroopsNeededPerLevel[tvLevel]) {
                isTVActive = true;
                skipsLeft = tvSkipsPerLevel[tvLevel];
                currentTVCorrectStroops = 0;
            }
        }

        public void TVIncorrectStroop() {
            currentTVCorrectStroops = 0;
        }

        /// <summary>
        /// One answer passed: DL and TV end once their skips are used.
        /// </summary>
        public void GetNext() {
            skipsLeft--;
            if (skipsLeft <= 0) {
                isDLActive = false;
                isDLWindowActive = false;
                isTVActive = false;
            }
        }

        public void ResetSkip() {
            skipsLeft = 0;
        }

        public void Fail() {
            isDLActive = false;
            isDLWindowActive = false;
            isTVActive = false;
        }
    }
}
