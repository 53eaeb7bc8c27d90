/*
 * Plays audio clips through AudioSources it creates and tracks, keeping one sound volume and one
 * music volume. Start takes both from the active PlayerProfile when there is one; PlaySound drops
 * destroyed sources, reuses an idle source on the same object or adds a new one, and records
 * whether it plays music; the volume setters store the level and apply it to every tracked source
 * of that kind.
 */
using System.Collections.Generic;
using System.Linq;
using Belmera.Common.Profiles;
using Belmera.Game.LevelObject.Components.AudioComponent;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Common.Audio
{
    // Plays AudioData on an AudioSource of the given object (or its own) at the sound or music
    // volume; a source that has stopped is used again.
    public class AudioManager : ApplicationSingleton<AudioManager>
    {
        // Each source it made, and whether it plays music.
        private readonly Dictionary<AudioSource, bool> _sources = new Dictionary<AudioSource, bool>();
        private float _soundVolume = 1;
        private float _musicVolume = 1;

        private void Start()
        {
            // With no ProfileManager or no active profile, both volumes stay at 1.
            PlayerProfile profile = SceneSingleton<ProfileManager>.Instance?.GetActiveProfile<PlayerProfile>();
            if (profile != null)
            {
                SetSoundVolume(profile.SoundVolume);
                SetMusicVolume(profile.MusicVolume);
            }
        }

        public AudioSource PlaySound(AudioComponent source, AudioData data)
        {
            if (data == null)
            {
                return null;
            }
            GameObject owner = source != null ? source.gameObject : gameObject;
            // Destroyed sources compare equal to null in Unity; they are removed first, from a
            // copied list, before the search below reads `s.gameObject`.
            foreach (AudioSource destroyed in _sources.Keys.Where(s => s == null).ToList())
            {
                _sources.Remove(destroyed);
            }
            // Only a stopped source on the same object is reused; a looping source that still
            // plays keeps its clip.
            AudioSource audioSource = _sources.Keys.FirstOrDefault(s => s.gameObject == owner && !s.isPlaying);
            if (audioSource == null)
            {
                audioSource = owner.AddComponent<AudioSource>();
            }
            // Overwriting the flag reclassifies a reused source, so later volume changes follow
            // its new clip's kind.
            _sources[audioSource] = data.Music;
            audioSource.clip = data.Clip;
            audioSource.loop = data.Loop;
            audioSource.volume = data.Music ? _musicVolume : _soundVolume;
            audioSource.Play();
            return audioSource;
        }

        /// <summary>
        /// A stopped source stays tracked and can be reused by the next PlaySound on its object.
        /// </summary>
        public void StopSound(AudioSource audioSource)
        {
            if (audioSource != null)
            {
                audioSource.Stop();
            }
        }

        public void SetSoundVolume(float volume)
        {
            _soundVolume = volume;
            ApplyVolume(false, volume);
        }

        public void SetMusicVolume(float volume)
        {
            _musicVolume = volume;
            ApplyVolume(true, volume);
        }

        private void ApplyVolume(bool music, float volume)
        {
            foreach (KeyValuePair<AudioSource, bool> source in _sources)
            {
                if (source.Key != null && source.Value == music)
                {
                    source.Key.volume = volume;
                }
            }
        }
    }
}
