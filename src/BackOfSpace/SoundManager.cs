/*
 * Plays named sound effects and music clips looked up in a clip list, scaling each shot by a
 * volume set from saved settings. Effects play through the component's own AudioSource and music
 * through a second source added on wake.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BackOfSpace {
    public class SoundManager : MonoBehaviour
    {
        public List<AudioClip> sfxList = new List<AudioClip>();

        public AudioSource aSource;
        public AudioSource musicSource;

        public float audioVolume = 1.0f;
        public float musicVolume = 1.0f;

        public static SoundManager main;

        void Awake()
        {
            // The first instance keeps the static reference, but every instance still caches its
            // own AudioSource, and adds one for music so that effect pitches leave it alone.
            if (main == null) {
                main = this;
            }
            aSource = GetComponent<AudioSource>();
            musicSource = gameObject.AddComponent<AudioSource>();
        }

        public void PlayOneShot(string _sfxName) {
            AudioClip audioToPlay = GetClipByName(_sfxName);
            if (audioToPlay == null) return;
            // The pitch is reset because the other overloads leave their last pitch on the shared
            // source.
            aSource.pitch = 1.0f;
            aSource.PlayOneShot(audioToPlay, audioVolume);
        }

        public void PlayOneShot(string _sfxName, float _minPitch, float _maxPitch) {
            AudioClip audioToPlay = GetClipByName(_sfxName);
            if (audioToPlay == null) return;
            // Unity's float Random.Range can return either bound, so 0.9 to 1.1 gives any pitch in
            // that span.
            aSource.pitch = Random.Range(_minPitch, _maxPitch);
            aSource.PlayOneShot(audioToPlay, audioVolume);
        }

        public void PlayOneShot(string _sfxName, float _pitch) {
            AudioClip audioToPlay = GetClipByName(_sfxName);
            if (audioToPlay == null) return;
            aSource.pitch = _pitch;
            aSource.PlayOneShot(audioToPlay, audioVolume);
        }

        public void PlayOneShotMusic(string _sfxName) {
            // The clip is looked up twice, so a missing name logs one warning and returns before
            // the music is touched.
            if (GetClipByName(_sfxName) == null) return;
            // Stop halts the music already on the music source; effects keep sounding.
            if (musicSource.isPlaying) musicSource.Stop();
            musicSource.PlayOneShot(GetClipByName(_sfxName), musicVolume);
        }

        public void StopSound() {
            if (aSource.isPlaying) aSource.Stop();
        }

        /// <summary>
        /// Matches names case-insensitively and returns the first match, so "Click" finds a clip
        /// named "click". A miss logs a warning and returns null, and the play methods then do
        /// nothing.
        /// </summary>
        public AudioClip GetClipByName(string _name) {
            foreach (AudioClip ac in sfxList) {
                if (ac.name.ToLower() == _name.ToLower()) return ac;
            }
            Debug.LogWarning("Audio Clip: " + _name + " was not found in the list, add it or check the spelling");
            return null;
        }

        public void SetAudioVolume(float _value) {
            audioVolume = _value;
        }
        public void SetMusicVolume(float _value) {
            musicVolume = _value;
        }
    }
}
