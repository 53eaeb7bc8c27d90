/*
 * Level-select controller that links each level button's click to selection and starts with the
 * last unlocked non-bonus button selected. A second click on the selected button within 0.2
 * seconds loads its scene. With cheats on, an on-screen button marks the first incomplete level
 * complete with 3 stars and dispatches LevelUnlockEvent so the checks refresh.
 */
using System.Collections.Generic;
using Profile;
using Belmera.Common;
using Belmera.Common.Events;
using Belmera.Common.Localization;
using Belmera.Common.Profiles;
using Belmera.Common.SceneManagement;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace Map
{
    public class Map : MonoBehaviour
    {
        [SerializeField] private List<LevelButton> _levelButtons;
        [SerializeField] private Image _selectedLevelImage;
        [SerializeField] private ScrollRect _scrollRect;

        private float _lastClickTime;
        private string _selectedLevel;

        public void PlayLevel()
        {
            SceneSingleton<SceneSwitcher>.Instance.SwitchScene(_selectedLevel);
        }

        private void Awake()
        {
            EmergencyCrewPlayerProfile.Initialize();
        }

        private void Start()
        {
            SceneSingleton<ProfileManager>.Instance.SetActiveProfile<EmergencyCrewPlayerProfile>(SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().PlayerName);
            
            // Falls back to the first button when no button qualifies; if that one is locked,
            // OnLevelSelected does nothing and no level is selected.
            var lvlButton = _levelButtons[0];

            foreach (var levelButton in _levelButtons)
            {
                // Each foreach pass has its own levelButton variable, so each listener selects its
                // own button.
                levelButton.GetComponent<Button>().onClick.AddListener(() =>
                {
                    OnLevelSelected(levelButton);
                });

                // The loop keeps overwriting this choice, so the last active non-bonus button in
                // list order wins, and the list order must follow map progression.
                if (levelButton.IsActive() && !levelButton.name.Contains("Bonus"))
                {
                    lvlButton = levelButton;
                }
            }
            OnLevelSelected(lvlButton);
        }

        private void OnLevelSelected(LevelButton levelButton)
        {
            if (!levelButton.Active)
            {
                return;
            }

            levelButton.Select();

            // Example: a click at t=10.00 stores the time, and a click on the same button at
            // t=10.15 gives |10.00-10.15|=0.15<0.2, so the level starts. A click on a different
            // button only moves the highlight.
            if (levelButton.LevelScene == _selectedLevel && Mathf.Abs(_lastClickTime - Time.time) < 0.2f)
            {
                PlayLevel();
                return;
            }
            
            // The time is stored only when a click does not start the level, and the selection is
            // updated only here.
            _lastClickTime = Time.time;
            _selectedLevelImage.transform.position = levelButton.transform.position;
            _selectedLevel = levelButton.LevelScene;
        }
        
        private void OnGUI()
        {
            if (!Cheats.Enabled)
            {
                return;
            }
            
            if (GUILayout.Button("Unlock next level"))
            {
                foreach (var levelButton in _levelButtons)
                {
                    if (!SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().GetLevelResult(levelButton.LevelScene).Complete)
                    {
                        SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().GetLevelResult(levelButton.LevelScene).Complete = true;
                        SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().GetLevelResult(levelButton.LevelScene).StarsCount = 3;
                        SceneSingleton<EventManager>.Instance.DispatchEvent(new LevelUnlockEvent(LevelUnlockEventType.Unlocked));
                        // Stopping after the first incomplete level means each press unlocks
                        // exactly one level.
                        break;
                    }
                }
            }
        }
    }
}
