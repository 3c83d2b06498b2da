using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace BackOfSpace {
    /// <summary>
    /// Shows a region's NPC name, readable as far as the region is done.
    /// </summary>
    public class NPCNameGenerator : MonoBehaviour {

        public List<string> npcNames = new List<string>();
        public TMP_Text nameText;

        public static NPCNameGenerator main;

        const string scrambleChars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ#$!";

        void Awake() {
            main = this;
        }

        /// <summary>
        /// The first _progress share of the letters stays plain; the others are scrambled, spaces
        /// kept. For example, 0.5 of "ADA VOSS" keeps "ADA " and scrambles the rest.
        /// </summary>
        public void Generate(float _progress, int _region) {
            string npcName = npcNames[_region];
            int plain = (int)(npcName.Length * _progress);
            string shown = npcName.Substring(0, plain);
            for (int i = plain; i < npcName.Length; i++) {
                shown += npcName[i] == ' ' ? ' ' : scrambleChars[Random.Range(0, scrambleChars.Length)];
            }
            nameText.text = shown;
        }
    }
}
