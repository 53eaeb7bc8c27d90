/*
 * Makes a button interactable only when the active profile's total star count reaches
 * _starsToActivate. For example, with a threshold of 15, 12 stars keep the button disabled and 15
 * enable it. The check runs on enable and on each LevelUnlockEvent while the object is enabled.
 */
using Profile;
using Belmera.Common.Events;
using Belmera.Common.Profiles;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace Map
{
    public class StarsCheck : MonoBehaviour
    {
        [SerializeField] private int _starsToActivate;

        private Button _button;
        
        private void Awake()
        {
            EmergencyCrewPlayerProfile.Initialize();
        }

        public bool IsActive()
        {
            return _button.interactable;
        }

        private void OnEnable()
        {
            // The button is fetched here, so IsActive only works after the object has been enabled
            // once.
            _button = GetComponent<Button>();
            OnLevelUnlock();
            
            SceneSingleton<EventManager>.Instance.AddEventListener<LevelUnlockEvent>(OnLevelUnlock);
        }
        
        private void OnDisable()
        {
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelUnlockEvent>(OnLevelUnlock);
        }

        protected virtual void OnLevelUnlock(LevelUnlockEvent levelUnlockEvent = null)
        {
            _button.interactable = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().TotalStarsCount >= _starsToActivate;
        }
    }
}
