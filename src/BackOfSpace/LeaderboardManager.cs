using System;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;

namespace BackOfSpace {
    /// <summary>
    /// Region times on the Steam boards: boards 0 to 3 are the regions, 4 their sum. Scores are
    /// milliseconds, and an entry's details hold the player's continent.
    /// </summary>
    public class LeaderboardManager : MonoBehaviour {

        public List<LeadeboardLineUI> lines = new List<LeadeboardLineUI>();

        public static LeaderboardManager main;

        const int boardCount = 5;

        void Awake() {
            main = this;
        }

        /// <summary>
        /// Puts the time on the board, then fills the rows from it. Rows past the entries are left
        /// empty, so they scramble.
        /// </summary>
        public void AddScore(int _board, double _ms) {
            SteamLeaderboards.UploadScore(_board, (int)_ms, (int)SaveLoadManager.main.GetSelectedContinent());

            List<LeaderboardEntry> entries = SteamLeaderboards.DownloadEntries(_board);
            for (int i = 0; i < lines.Count; i++) {
                if (i < entries.Count) {
                    LeaderboardEntry entry = entries[i];
                    lines[i].Init(entry.rank + ".", TimeSpan.FromMilliseconds(entry.score).ToString(@"mm\:ss\.ff"), entry.player,
                        ((Continents)entry.details).ToString(), entry.player == SteamLeaderboards.GetPersonaName());
                }
                else {
                    lines[i].Init((i + 1) + ".", "", "", "");
                }
            }
        }

        /// <summary>
        /// Re-uploads the player's entries with the continent now selected.
        /// </summary>
        public void UpdateNickname() {
            for (int board = 0; board < boardCount; board++) {
                foreach (LeaderboardEntry entry in SteamLeaderboards.DownloadEntries(board)) {
                    if (entry.player == SteamLeaderboards.GetPersonaName())
                        SteamLeaderboards.UploadScore(board, entry.score, (int)SaveLoadManager.main.GetSelectedContinent());
                }
            }
        }
    }
}
