// Stand-in for Steam (the SteamManager component and the Steam client's leaderboards): the client
// and its servers are not rebuilt. Initialized is true once the component woke; boards are kept
// in memory, the best (lowest) score per player, sorted; the persona name is the setting
// STEAM_PERSONA_NAME, PLAYER by default.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SteamManager : MonoBehaviour {
    private static SteamManager instance;

    public static bool Initialized {
        get { return instance != null; }
    }

    private void Awake() {
        instance = this;
    }
}

namespace Steamworks {
    public class LeaderboardEntry {
        public int rank;
        public string player;
        public int score;
        public int details;
    }

    public static class SteamLeaderboards {
        internal static readonly Dictionary<int, List<LeaderboardEntry>> boards = new Dictionary<int, List<LeaderboardEntry>>();

        public static string GetPersonaName() {
            return Environment.GetEnvironmentVariable("STEAM_PERSONA_NAME") ?? "PLAYER";
        }

        /// <summary>
        /// Keeps the lower of the player's scores; the details always take the newest upload.
        /// </summary>
        public static void UploadScore(int _board, int _score, int _details) {
            if (!boards.TryGetValue(_board, out List<LeaderboardEntry> entries)) boards[_board] = entries = new List<LeaderboardEntry>();
            LeaderboardEntry own = entries.FirstOrDefault(e => e.player == GetPersonaName());
            if (own == null) entries.Add(own = new LeaderboardEntry { player = GetPersonaName(), score = _score });
            own.score = Math.Min(own.score, _score);
            own.details = _details;
            entries.Sort((a, b) => a.score.CompareTo(b.score));
            for (int i = 0; i < entries.Count; i++) entries[i].rank = i + 1;
        }

        public static List<LeaderboardEntry> DownloadEntries(int _board) {
            return boards.TryGetValue(_board, out List<LeaderboardEntry> entries) ? entries.ToList() : new List<LeaderboardEntry>();
        }
    }
}
