/*
 * Runs one bonus button through cooldown, ready and active states, using the image fill to show
 * progress. OnEnable hides the button when the level config restricts its bonus; otherwise it
 * builds the tooltip and starts in cooldown. Update advances the timer only while the button is
 * not interactable. Activate fires the bonus, and Update then times its duration before returning
 * to cooldown. BonusButtonEvent dispatches announce activation, readiness and deactivation. The
 * static Decrease delegate lets other code shorten a matching button's cooldown.
 */
using System;
using System.Linq;
using Belmera.Common.Audio;
using Belmera.Common.Events;
using Belmera.Common.Localization;
using Belmera.Common.Triggers;
using Belmera.Game.Bonuses;
using Belmera.Game.LevelObject.Components.AudioComponent;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Level.Bonuses
{
    public class BonusButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private Image _backgroundImage;
        [SerializeField] private Image _image;
        [SerializeField] private Button _button;
        [SerializeField] private float _cooldown;
        [SerializeField] private Bonus _bonus;
        [SerializeField] private AudioData _activateSound;
        [SerializeField] private AudioData _readySound;
        [SerializeField] private AudioData _deactivateSound;

        [SerializeField] private Sprite _normalSprite;
        [SerializeField] private Sprite _activeSprite;
        [SerializeField] private Sprite _disabledSprite;
        [SerializeField] [LocalizationKey] private string _titleKey;
        [SerializeField] [LocalizationKey] private string _descriptionKey;
        private string _tooltip;

        /// <summary>
        /// True from Activate until the bonus duration ends. While it is true, Update measures
        /// duration instead of cooldown and DecreaseCooldown does nothing.
        /// </summary>
        private bool _bonusActive;
        /// <summary>
        /// Seconds elapsed in the current phase, reset to zero when a phase completes.
        /// </summary>
        private float _currentCooldown;

        /// <summary>
        /// Added to _cooldown to give the full cooldown length in Update.
        /// </summary>
        private float _cooldownBonus;

        /// <summary>
        /// The delegate is static, so invoking it reaches every enabled button, and each one
        /// filters by bonus in DecreaseCooldown.
        /// </summary>
        public static Action<float, Bonus> Decrease;

        private void Awake()
        {
        }

        private void OnEnable()
        {
            SceneSingleton<EventManager>.Instance.AddEventListener<BonusEvent>(OnBonusEvent);
            // A restricted bonus deactivates the object and returns before the tooltip is built
            // and before subscribing to Decrease.
            if (((EmergencyCrewLevelConfig)SceneSingleton<Belmera.Game.Level.Level>.Instance.LevelConfig).RestrictedBonuses.Contains(_bonus))
            {
                gameObject.SetActive(false);
                return;
            }
            else
            {
                // The tooltip is the localized title in bold, then a newline, then the localized
                // description.
                _tooltip = "<b>" + SceneSingleton<LocalizationManager>.Instance.GetString(_titleKey) + "</b>\n" +
                           SceneSingleton<LocalizationManager>.Instance.GetString(_descriptionKey);

                SetStateForCooldown();
            }

            Decrease += DecreaseCooldown;
        }

        private void OnDisable()
        {
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<BonusEvent>(OnBonusEvent);
            Decrease -= DecreaseCooldown;
        }

        public void Activate()
        {
            // Only a ready button can fire, because the cooldown and active states both set
            // interactable to false.
            if (!_button.interactable) return;
            EventManager.Instance.DispatchEvent(new BonusButtonEvent(BonusButtonEventType.BonusActivated, _bonus));
            _bonusActive = true;
            _bonus.Activate();
            SetStateForActive();
            AudioManager.Instance.PlaySound(null, _activateSound);
        }

        private void SetStateForCooldown()
        {
            _backgroundImage.sprite = _disabledSprite;
            _image.fillAmount = 0;
            _image.sprite = _normalSprite;
            _button.interactable = false;
        }

        public void SetStateReady()
        {
            _backgroundImage.sprite = _normalSprite;
            _image.fillAmount = 1;
            _image.sprite = _normalSprite;
            _button.interactable = true;
        }

        private void SetStateForActive()
        {
            _backgroundImage.sprite = _activeSprite;
            _image.sprite = _disabledSprite;
            _image.fillAmount = 0;
            _button.interactable = false;
        }

        private void Update()
        {
            // An interactable button is ready and has nothing to time, so the timer stays frozen
            // there. It also stays frozen while the level is missing, paused or not started.
            if (SceneSingleton<Belmera.Game.Level.Level>.Instance == null || _button.interactable || SceneSingleton<Belmera.Game.Level.Level>.Instance.Paused ||
                !SceneSingleton<Belmera.Game.Level.Level>.Instance.Started)
            {
                return;
            }

            _currentCooldown += Time.deltaTime;
            if (_bonusActive)
            {
                // Example: with a Duration of 10 and 2.5 seconds elapsed, the fill is 0.25. At 1
                // or more the bonus ends and cooldown restarts from zero.
                _image.fillAmount = _currentCooldown / _bonus.Duration;
                if (!(_image.fillAmount >= 1)) return;
                _bonusActive = false;
                _currentCooldown = 0;
                SetStateForCooldown();
                AudioManager.Instance.PlaySound(null, _deactivateSound);
                EventManager.Instance
                    .DispatchEvent(new BonusButtonEvent(BonusButtonEventType.BonusDeactivated, _bonus));
            }
            else
            {
                // Example: with _cooldown at 20, _cooldownBonus at 0 and 5 seconds elapsed, the
                // fill is 0.25. Reaching 1 makes the button interactable, which halts Update until
                // the next activation.
                _image.fillAmount = _currentCooldown / (_cooldown + _cooldownBonus);
                if (!(_image.fillAmount >= 1)) return;
                _button.interactable = true;
                _currentCooldown = 0;
                EventManager.Instance.DispatchEvent(new BonusButtonEvent(BonusButtonEventType.BonusReady, _bonus));
                AudioManager.Instance.PlaySound(null, _readySound);
            }
        }

        public void DecreaseCooldown(float time, Bonus bonus)
        {
            // Only the matching bonus outside its active phase is adjusted. A positive time
            // advances progress, and clamping at zero means a negative time can at most restart
            // the cooldown.
            if (_bonusActive || bonus != _bonus) return;
            _currentCooldown += time;
            _currentCooldown = Mathf.Max(0, _currentCooldown);
        }

        private void OnBonusEvent(BonusEvent bonusEvent)
        {
            if (bonusEvent.Target != _bonus) return;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // The tooltip stays empty when OnEnable returned early for a restricted bonus.
            if (string.IsNullOrEmpty(_tooltip)) return;
            SceneSingleton<Tooltip>.Instance.Show(null, _tooltip, transform, -1, false);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (string.IsNullOrEmpty(_tooltip)) return;
            SceneSingleton<Tooltip>.Instance.Hide();
        }
    }
}
