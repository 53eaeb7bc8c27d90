/*
 * Opens the map tutorial window once, after "level_45" is complete. The check runs on enable and
 * on each LevelUnlockEvent while enabled. The "map_tutorial_shown" resource is saved as 1 before
 * the window opens, so the window does not open again once that flag is stored.
 */
using Profile;
using Belmera.Common.Events;
using Belmera.Common.Localization;
using Belmera.Common.Profiles;
using Belmera.Utils.Singleton;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Map
{
    public class MapTutorial : MonoBehaviour
    {
        [SerializeField] private GameObject _tutorialWindow;
        
        public void Close()
        {
            _tutorialWindow.SetActive(false);
        }

        private void Awake()
        {
            EmergencyCrewPlayerProfile.Initialize();
        }

        private void OnEnable()
        {
            // Checks the current state before subscribing, so a level finished before this object
            // was enabled still shows the tutorial.
            OnLevelUnlock(null);
            
            SceneSingleton<EventManager>.Instance.AddEventListener<LevelUnlockEvent>(OnLevelUnlock);
        }
        
        private void OnDisable()
        {
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelUnlockEvent>(OnLevelUnlock);
        }

        protected virtual void OnLevelUnlock(LevelUnlockEvent levelUnlockEvent = null)
        {
            ShowTutorial();
        }

        private void ShowTutorial()
        {
            if (!SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().GetLevelResult("level_45").Complete)
            {
                return;
            }
                        
            // Any stored value above float.Epsilon counts as already shown; a zero or unset count
            // lets the tutorial open.
            if (SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().GetPersistentResourceCount("map_tutorial_shown") > float.Epsilon)
            {
                return;
            }
            
            SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().SavePersistentResourceCount("map_tutorial_shown", 1.0f);
            _tutorialWindow.SetActive(true);
        }
    }
}
