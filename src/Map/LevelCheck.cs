/*
 * Turns a map button on or off by whether one named level is complete in the active profile; with
 * _invert the result is flipped, and with _hide the whole object is shown or hidden to match. The
 * check runs on enable and on every LevelUnlockEvent. The listener is added in Awake and removed
 * only in OnDestroy, so it stays subscribed while the object is inactive.
 */
using Profile;
using Belmera.Common.Events;
using Belmera.Common.Profiles;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace Map
{
    public class LevelCheck : MonoBehaviour
    {
        [SerializeField] private string _activeAfterLevel;
        [SerializeField] private bool _hide;
        [SerializeField] private bool _invert;

        private Button _button;
        public bool Active => _button.interactable;

        protected string ActiveAfterLevel => _activeAfterLevel;
        protected Button Button => _button;

        protected virtual void Awake()
        {
            EmergencyCrewPlayerProfile.Initialize();
            SceneSingleton<EventManager>.Instance.AddEventListener<LevelUnlockEvent>(OnLevelUnlock);
        }

        public bool IsActive()
        {
            return _button.interactable;
        }

        private void OnEnable()
        {
            // The button is fetched here before the first check, so Active and IsActive need
            // OnEnable to have run first.
            _button = GetComponent<Button>();
            OnLevelUnlock();
        }

        protected virtual void OnDestroy()
        {
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelUnlockEvent>(OnLevelUnlock);
        }

        protected virtual void OnLevelUnlock(LevelUnlockEvent levelUnlockEvent = null)
        {
            _button.interactable = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().GetLevelResult(_activeAfterLevel).Complete;
            
            if (_invert)
            {
                _button.interactable = !_button.interactable;
            }
            
            if (_hide)
            {
                // A hidden object still gets unlock events, so a later check that passes can show
                // it again.
                gameObject.SetActive(_button.interactable);
            }
        }
    }
}
