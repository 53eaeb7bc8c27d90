/*
 * Shows level dialogs one at a time in portrait slots and stops the level while they are on
 * screen. After the briefing closes or ForceShow runs, dialogs without a trigger are shown at
 * once, and the others start listening and appear when their condition event arrives. ShowDialog
 * queues each dialog but renders only when the queue was empty. Hide removes the shown dialog and
 * replays the rest, or, when none remain, closes the window and restarts the level. Show and Hide
 * DialogEvents carry the dialog's config index.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belmera.Common.Audio;
using Belmera.Common.Events;
using Belmera.Common.Localization;
using Belmera.Game.Level;
using Belmera.Game.LevelObject.Components.AudioComponent;
using Belmera.Utils.Singleton;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Level.Dialogs
{
    public class DialogsUI : MonoBehaviour
    {
        [SerializeField] private List<Image> _dialogImages;
        [SerializeField] private List<TextMeshProUGUI> _dialogTexts;
        [SerializeField] private List<TextMeshProUGUI> _dialogNameUnit;
        [SerializeField] private GameObject _window;
        [SerializeField] private AudioData _sound;

        private Queue<Dialog> _dialogsQueue;
        /// <summary>
        /// Dialogs already rendered. It lets repeated condition events be ignored and feeds
        /// IsAllDialogsShown.
        /// </summary>
        private List<Dialog> _showedDialogs;
        /// <summary>
        /// Config index of the dialog on screen, also sent with the Hide event. It stays 0 until a
        /// later dialog has been shown.
        /// </summary>
        private int _dialogIndex;
        private const string SHOW = "ShowDialog";
        private const string HIDE = "HideDialog";
        /// <summary>
        /// Portrait slot for the next dialog. Dialogs with the Default position alternate between
        /// slots 0 and 1.
        /// </summary>
        private int _currentImage;

        private void Awake()
        {
            _window.SetActive(false);
            foreach (var dialogImage in _dialogImages)
            {
                dialogImage.gameObject.SetActive(false);
            }

            _dialogsQueue = new Queue<Dialog>();
            _showedDialogs = new List<Dialog>();
            // The condition-event listener is added only after the briefing closes, not here.
            Briefing.BriefingCloseHandler += OnBriefingClosed;
        }

        private void OnDestroy()
        {
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelConditionEvent>(OnLevelConditionEvent);
            Briefing.BriefingCloseHandler -= OnBriefingClosed;
        }

        public void ForceShow()
        {
            OnBriefingClosed();
        }

        private void OnBriefingClosed()
        {
            SceneSingleton<EventManager>.Instance.AddEventListener<LevelConditionEvent>(OnLevelConditionEvent);
            foreach (Dialog dialog in SceneSingleton<Belmera.Game.Level.Level>.Instance.LevelConfig.Dialogs)
            {
                if (dialog.Trigger == null)
                {
                    // While _dialogIndex is still 0, a dialog without a trigger goes through the
                    // half-second delay; later ones are shown at once.
                    if (_dialogIndex == 0) StartCoroutine(Show(dialog));
                    else ShowDialog(dialog);

                    continue;
                }

                // A trigger whose asset name contains this text blocks mouse input from the start,
                // before any dialog appears.
                if (dialog.Trigger.name.Contains("HeroArriveAtStart")) SceneSingleton<Belmera.Game.Level.Level>.Instance.IgnoreMouse = true;

                dialog.StartListen();
            }
        }

        private void OnLevelConditionEvent(LevelConditionEvent levelConditionEvent)
        {
            if (SceneSingleton<Belmera.Game.Level.Level>.Instance == null) return;
            foreach (Dialog dialog in SceneSingleton<Belmera.Game.Level.Level>.Instance.LevelConfig.Dialogs)
            {
                if (levelConditionEvent.Target == dialog && !_showedDialogs.Contains(dialog) &&
                    !_dialogsQueue.Contains(dialog))
                {
                    // The first dialog in the config is delayed by half a second; all others are
                    // shown at once.
                    if (SceneSingleton<Belmera.Game.Level.Level>.Instance.LevelConfig.Dialogs.ToList().IndexOf(dialog) == 0)
                    {
                        StartCoroutine(Show(dialog));
                    }
                    else
                    {
                        ShowDialog(dialog);
                    }

                    return;
                }
            }
        }

        private IEnumerator Show(Dialog dialog)
        {
            // The wait uses unscaled time, so it elapses even when Time.timeScale is 0.
            yield return new WaitForSecondsRealtime(0.5f);
            ShowDialog(dialog);
        }

        private void ShowDialog(Dialog dialog)
        {
            if (_showedDialogs.Contains(dialog) && _dialogsQueue.Contains(dialog)) return;
            _dialogsQueue.Enqueue(dialog);
            // If another dialog is already on screen, this one only waits in the queue, and Hide
            // shows it later.
            if (_dialogsQueue.Count > 1) return;
            _dialogIndex = SceneSingleton<Belmera.Game.Level.Level>.Instance.LevelConfig.Dialogs.ToList().IndexOf(dialog);
            foreach (var dialogImage in _dialogImages)
            {
                dialogImage.GetComponent<SiblingIndex>().DownIndex();
                dialogImage.GetComponent<Animator>().Play(HIDE);
            }

            // A non-Default position selects slot value minus one; for example, a position with
            // value 2 uses slot 1.
            if (dialog.Position != Position.Default) _currentImage = ((int)dialog.Position - 1);
            SceneSingleton<Belmera.Game.Level.Level>.Instance.Started = false;
            SceneSingleton<Belmera.Game.Level.Level>.Instance.IgnoreMouse = true;
            var image = _dialogImages[_currentImage];
            if (dialog.Image != null) image.sprite = dialog.Image;
            image.gameObject.SetActive(true);
            image.GetComponent<SiblingIndex>().UpIndex();
            image.GetComponent<Animator>().Play(SHOW);
            _dialogTexts[_currentImage].text = SceneSingleton<LocalizationManager>.Instance.GetString(dialog.Text);
            _dialogNameUnit[_currentImage].text = SceneSingleton<LocalizationManager>.Instance.GetString(dialog.NameUnit);
            _window.SetActive(true);
            // Rendering happens only when the queue holds one item, so the head of the queue is
            // the dialog just shown.
            if (_dialogsQueue.Peek().Position == Position.Default)
            {
                _currentImage = _currentImage == 0 ? 1 : 0;
            }

            SceneSingleton<EventManager>.Instance.DispatchEvent(new DialogEvent(DialogEventType.Show, _dialogIndex));
            _showedDialogs.Add(dialog);
            SceneSingleton<Tooltip>.Instance.Hide();
            if (_sound != null) SceneSingleton<AudioManager>.Instance.PlaySound(null, _sound);
            else Debug.LogError("Dialog sound is null", gameObject);
        }

        public void Hide()
        {
            SceneSingleton<Belmera.Game.Level.Level>.Instance.IgnoreMouse = false;
            SceneSingleton<EventManager>.Instance.DispatchEvent(new DialogEvent(DialogEventType.Hide,
                _dialogIndex));

            // Clearing the queue and passing the waiting dialogs back through ShowDialog renders
            // the first one and requeues the others in order.
            _dialogsQueue.Dequeue();
            if (_dialogsQueue.Count > 0)
            {
                var waiting = _dialogsQueue.ToArray();
                _dialogsQueue.Clear();
                foreach (var dialog in waiting) ShowDialog(dialog);
                return;
            }

            foreach (var dialogImage in _dialogImages)
            {
                dialogImage.GetComponent<SiblingIndex>().DownIndex();
                dialogImage.GetComponent<Animator>().Play(HIDE);
            }

            SceneSingleton<BlackRect>.Instance.Hide();
            _window.SetActive(false);
            try
            {
                // The level restarts only if it is an EmergencyCrewLevel whose CanStart is true;
                // otherwise it stays stopped.
                if (SceneSingleton<Belmera.Game.Level.Level>.Instance is EmergencyCrewLevel { CanStart: true })
                    SceneSingleton<Belmera.Game.Level.Level>.Instance.Started = true;
            }
            catch
            {
            }
        }

        public bool IsAllDialogsShown()
        {
            // True when every config dialog has been rendered at least once, and true for an empty
            // dialog list.
            return SceneSingleton<Belmera.Game.Level.Level>.Instance.LevelConfig.Dialogs.Cast<Dialog>()
                .All(dialog => _showedDialogs.Contains(dialog));
        }
    }
}
