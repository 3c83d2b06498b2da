using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace BackOfSpace {
    /// <summary>
    /// The colour word of each target and the answers of a run. Left claims the ink matches the
    /// word and right that it does not, as in the colour-word quiz; flipped controls swap them.
    /// </summary>
    public class ColorManager : MonoBehaviour {

        public TextMeshPro txtColor;
        /// <summary>
        /// How many of the colours each region draws from, like the quiz's difficulty levels.
        /// </summary>
        public List<int> colorsPerRegion = new List<int>();

        public Stroop currentStroop = new Stroop();

        public static ColorManager main;

        // The quiz's ink codes, in ColorType order.
        static readonly Color32[] inks = {
            new Color32(255, 0, 0, 255), new Color32(0, 255, 0, 255), new Color32(0, 0, 255, 255),
            new Color32(255, 255, 0, 255), new Color32(255, 0, 255, 255), new Color32(0, 255, 255, 255),
            new Color32(255, 115, 0, 255), new Color32(255, 65, 170, 255), new Color32(255, 255, 255, 255),
            new Color32(105, 30, 0, 255), new Color32(80, 80, 80, 255)
        };

        void Awake() {
            main = this;
        }

        public void GetNextStroop(int _region) {
            int colors = colorsPerRegion[_region];
            currentStroop.text = (StroopText)Random.Range(0, colors);
            currentStroop.color = (ColorType)Random.Range(0, colors);

            txtColor.text = currentStroop.text.ToString().ToUpper();
            txtColor.color = inks[(int)currentStroop.color];
        }

        void Update() {
            if (!GameManager.main.timerStarted) return;

            bool left = Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetMouseButtonDown(0);
            bool right = Input.GetKeyDown(KeyCode.RightArrow) || Input.GetMouseButtonDown(1);
            if (!left && !right) return;

            // Left wins if both go down in the same frame, as in the quiz.
            Answer(left != GameManager.main.flippedControls.activeSelf);
        }

        /// <summary>
        /// A right answer, or any answer while skips remain or Tunnel Vision is on, moves to the
        /// next target; a wrong one starts the attempt over.
        /// </summary>
        void Answer(bool _matchClaim) {
            GameManager gm = GameManager.main;
            bool isCorrect = ((int)currentStroop.color == (int)currentStroop.text) == _matchClaim;

            // The distortions are read from the scene as GameManager.OnFail reads them.
            bool isFlipped = Camera.main.transform.parent.localEulerAngles.z == 180;
            bool isInvControl = gm.flippedControls.activeSelf;
            bool isInvText = gm.colorText.localScale.x < 0;

            bool passes = isCorrect || SkillManager.main.skipsLeft > 0 || SkillManager.main.isTVActive;
            gm.RecordClick(isCorrect, isFlipped, isInvControl, isInvText);

            if (passes) {
                if (gm.GetNext() == "region_done")
                    PlayMakerUtils.SendEventToGameObjectFsmByName(null, gm.mainGO, "Gameplay", "REGION_COMPLETE", null);
            }
            else {
                gm.InitializeRegion(gm.curSelectedRegion);
                gm.StartTheTimer();
            }
        }
    }
}
