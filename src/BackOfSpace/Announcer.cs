/*
 * Chooses which announcer voice clip, if any, loops while the database terminal is open, and shows
 * or hides two on-screen prompts to match current progress. Refresh reads save flags from
 * SaveLoadManager and GameManager. EnterTyping and ExitTyping set the isTypingDB flag that Refresh
 * checks, and Stop returns the audio source to its idle state.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BackOfSpace {
    public class Announcer : MonoBehaviour {


        public AudioClip databaseNotDiscoveredClip;
        public AudioSource audioSource;
        public List<AudioClip> npcClips = new List<AudioClip>();


        public AudioClip sellClip;
        public AudioClip buyClip;
        public AudioClip sysClip;

        public GameObject mainMenuFSM;
        public GameObject pressSpaceText;
        public GameObject typeRegionGO;

        public static Announcer main;
        public bool isTypingDB = false;
        void Awake() {
            main = this;
        }

        /// <summary>
        /// The argument is overwritten with GameManager's selected region and not otherwise read. A
        /// pending sell prompt wins. Otherwise the first untyped NPC among the first
        /// completed-region-count NPCs is chosen; for example, two completed regions with npcTyped
        /// [true, false] picks npcClips[1].
        /// </summary>
        public void Refresh(int _region) {

            _region = GameManager.main.curSelectedRegion;


            bool npc = false;
            AudioClip clip = null;
            if (SaveLoadManager.main.gameSaveData.sellDiscovered == false && GameManager.main.EnoughToSell()) {
                //Start sell clip
                clip = sellClip;
                npc = true;
            } else {
                for (int i = 0; i < SaveLoadManager.main.GetCompletedRegions(); i++) {
                    if (SaveLoadManager.main.gameSaveData.npcTyped[i] == false) {
                        clip = npcClips[i];
                        npc = true;
                        break;
                    }
                }
            }



            pressSpaceText.SetActive(npc);
            if (!npc && SaveLoadManager.main.gameSaveData.regionTyped[0] == false && SaveLoadManager.main.GetCompletedRegions() > 0) {
                typeRegionGO.SetActive(true);
            } else {
                typeRegionGO.SetActive(false);
            }

            if (clip != null && isTypingDB && !SaveLoadManager.main.IsProgressiveModeOn()) {
                audioSource.volume = 0.6f;
                audioSource.loop = true;
                audioSource.clip = clip;
                audioSource.Play();
            } else {
                Stop();
            }
        }

        /// <summary>
        /// Restores full volume after the 0.6 used during looped playback.
        /// </summary>
        public void Stop() {
            audioSource.loop = false;
            audioSource.Stop();
            audioSource.volume = 1f;
            audioSource.clip = null;
        }

        public void EnterTyping() {
            isTypingDB = true;
            if (audioSource.isPlaying) audioSource.volume = 0.6f;
        }

        public void ExitTyping() {
            isTypingDB = false;
            Stop();
        }
    }
}
