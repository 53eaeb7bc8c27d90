/*
 * Base for saved player data: name (empty), sound and music volumes (1), fullscreen (true) and
 * system cursor (false), plus resource counts by name kept by subclasses.
 */
using System;

namespace Belmera.Common.Profiles
{
    [Serializable]
    public abstract class PlayerProfile
    {
        private string _playerName = "";
        private float _soundVolume = 1;
        private float _musicVolume = 1;
        private bool _fullscreen = true;
        private bool _systemCursor;

        /// <summary>
        /// Only code in the same assembly can set the name.
        /// </summary>
        public string PlayerName { get => _playerName; internal set => _playerName = value; }

        public float SoundVolume { get => _soundVolume; set => _soundVolume = value; }

        public float MusicVolume { get => _musicVolume; set => _musicVolume = value; }

        public bool Fullscreen { get => _fullscreen; set => _fullscreen = value; }

        public bool SystemCursor { get => _systemCursor; set => _systemCursor = value; }

        public abstract float GetPersistentResourceCount(string resourceName);

        public abstract void SavePersistentResourceCount(string resourceName, float resourceCount);
    }
}
