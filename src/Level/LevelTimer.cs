using Belmera.Utils.Singleton;
using TMPro;
using UnityEngine;

namespace Level
{
    /// <summary>
    /// Shows the level time as m:ss. Muted (while the pause menu is open) it stops updating.
    /// </summary>
    public class LevelTimer : SceneSingleton<LevelTimer>
    {
        [SerializeField] private TextMeshProUGUI _text;

        private bool _muted;

        private void Update()
        {
            if (_muted)
            {
                return;
            }

            int seconds = (int)SceneSingleton<Belmera.Game.Level.Level>.Instance.CurrentLevelTime;
            _text.SetText($"{seconds / 60}:{seconds % 60:00}");
        }

        public void Mute()
        {
            _muted = true;
        }

        public void UnMute()
        {
            _muted = false;
        }
    }
}
