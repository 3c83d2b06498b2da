/*
 * Accumulates a player's session counts and totals; being serializable, its public fields can be
 * saved and loaded as JSON. Each On method adds its amount to one running total, and RecordClick
 * counts clicks and sums right-answer reaction times for AverageReaction.
 */
namespace BackOfSpace {
    [System.Serializable]
    public class Statistics {
        public int clicks;
        public int correctClicks;
        /// <summary>
        /// Sum of the right answers' reaction times, in seconds.
        /// </summary>
        public float correctReactionSum;

        public float moneySpent;
        public float moneyEarned;
        public float dataDownloaded;
        public float dataSold;

        public int correctRF;
        public int totalRF;
        public int stroopsSkippedTV;
        public int stroopsSkippedDL;
        public int stroopsSkippedRF;

        public void RecordClick(bool _isCorrect, float _reactionTime, ColorType _color, StroopText _text, bool _flipScreen, bool _inverseControl, bool _inverseText) {
            // A wrong answer raises only clicks, so clicks minus correctClicks gives the misses.
            clicks += 1;
            if (_isCorrect) {
                correctClicks += 1;
                correctReactionSum += _reactionTime;
            }
        }

        /// <summary>
        /// Mean reaction of the right answers in milliseconds, 0 before the first one.
        /// </summary>
        public float AverageReaction() {
            if (correctClicks == 0) return 0;
            // Two right answers of 0.3 s and 0.5 s sum to 0.8, giving 0.8 / 2 * 1000 = 400 ms.
            return correctReactionSum / correctClicks * 1000f;
        }

        public void OnMoneySpent(float _amount) {
            moneySpent += _amount;
        }

        public void OnMoneyEarned(float _amount) {
            moneyEarned += _amount;
        }

        public void OnDataDownloaded(float _amount) {
            dataDownloaded += _amount;
        }

        public void OnDataSell(float _amount) {
            dataSold += _amount;
        }
    }
}
