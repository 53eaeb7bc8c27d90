/*
 * One pooled button in the task menu, bound to a level object and task by Show, which copies that
 * task's sprites from ContextMenu.GetSpriteForTask into the button's sprite-swap states. While
 * enabled it re-runs Show on every ResourceValueEvent. A click checks the tutorial allow list and
 * the object's state. It then either queues the task and closes the menu, or reports missing
 * resources with a sound, NoResourceEvents and a tooltip. Hovering shows the task tooltip and sets
 * the level's IgnoreMouse flag until exit.
 */
using System.Linq;
using Level.Tutorial;
using Belmera.Common.Audio;
using Belmera.Common.Events;
using Belmera.Common.Localization;
using Belmera.Game.Level;
using Belmera.Game.LevelObject;
using Belmera.Game.Resources;
using Belmera.Game.TaskManagement;
using Belmera.Utils.Cache;
using Belmera.Utils.Singleton;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Level.ContextMenu
{
    public class ContextMenuItem : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        private TextMeshProUGUI _text;
        private Button _button;
        
        /// <summary>
        /// Null until the first Show, so resource events before then do nothing.
        /// </summary>
        private LevelObject _levelObject;
        private Task _task;

        public Task Task => _task;

        public Button Button => _button;


        private void Awake()
        {
            _text = GetComponentInChildren<TextMeshProUGUI>();
            _button = GetComponent<Button>();
        }

        // подписка на изменение ресурсов для обновления кнопки
        private void OnEnable()
        {
            // Paired with OnDisable so only enabled items listen.
            SceneSingleton<EventManager>.Instance.AddEventListener<ResourceValueEvent>(OnResourceValueEvent);
        }

        // обновление кнопки при изменении ресурсов
        private void OnResourceValueEvent(ResourceValueEvent resourceValueEvent)
        {
            if (_levelObject != null && _task != null)
            {
                Show(_levelObject, _task);
            }
        }

        private void OnDisable()
        {
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<ResourceValueEvent>(OnResourceValueEvent);
        }

        // показ кнопки задачи для объекта
        public void Show(LevelObject levelObject, Task task)
        {
            _levelObject = levelObject;
            _task = task;
            _text.text = string.Empty;
            var sprites = SceneSingleton<ContextMenu>.Instance.GetSpriteForTask(task);
            // SpriteState is a struct, so the edited copy is written back to the button below.
            var spriteState = _button.spriteState;
            _button.transition = Selectable.Transition.SpriteSwap;
            // Index mapping: 0 (hover) becomes highlighted, 2 (pressed) stays pressed, and 1
            // (normal) serves as selected and as the idle image.
            spriteState.highlightedSprite = sprites[0];
            spriteState.pressedSprite = sprites[2];
            spriteState.selectedSprite = sprites[1];
            _button.spriteState = spriteState;
            _button.image.sprite = sprites[1];
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // если указан обучением запрет
            if (SceneSingleton<TutorialUI>.Instance.IsOn && SceneSingleton<TutorialUI>.Instance.RestrictedTasks != null
                                                         && SceneSingleton<TutorialUI>.Instance.RestrictedTasks.Length > 0
                                                         && !SceneSingleton<TutorialUI>.Instance.RestrictedTasks.Contains(_task))
            {
                // A non-empty tutorial RestrictedTasks acts as an allow list: clicks on tasks
                // outside it are ignored.
                return;
            }

            // An object in the Robbery state only closes the menu; no task is queued.
            if (_levelObject.CurrentStateName == "Robbery")
            {
                SceneSingleton<ContextMenu>.Instance.Clear();
                return;
            }
            
            
            if (_task.IsTaskAvailable(_levelObject))
            {
                // When the task's text contains both Task Start and Building, the object's state
                // is set to CheckResource instead, and the menu stays open.
                if (Task.ToString().Contains("Task Start") && Task.ToString().Contains("Building"))
                {
                    _levelObject.CurrentStateName = "CheckResource";
                    return;
                }

                SceneSingleton<Tooltip>.Instance.Hide();
                SceneSingleton<ContextMenu>.Instance.Clear();
                SceneSingleton<TaskManager>.Instance.AddTask(_levelObject, _task);
                
            }
            else
            {
                // Unlike the single-task path in ContextMenu, no ContextMenuEvent is sent and the
                // tooltip always uses no_resources, anchored to this button.
                SceneSingleton<AudioManager>.Instance.PlaySound(null, SceneSingleton<ContextMenu>.Instance.TaskUnavailableSound);
                foreach (TaskCost cost in _task.GetCurrentCosts(_levelObject))
                {
                    if (SceneSingleton<Belmera.Game.Level.Level>.Instance.GetResourceCount(cost.Resource) < cost.ResourceCount)
                    {
                        SceneSingleton<EventManager>.Instance.DispatchEvent(
                            new NoResourceEvent(NoResourceEventType.NO_RESOURCE, cost.Resource));
                    }
                }
                SceneSingleton<Tooltip>.Instance.Show(_levelObject, SceneSingleton<LocalizationManager>.Instance.GetString("no_resources"), transform);
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Cleared again on exit or by ContextMenu.Clear.
            SceneSingleton<Belmera.Game.Level.Level>.Instance.IgnoreMouse = true;
            SceneSingleton<Tooltip>.Instance.Show(_levelObject, _task, transform, false);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            SceneSingleton<Belmera.Game.Level.Level>.Instance.IgnoreMouse = false;
            SceneSingleton<Tooltip>.Instance.Hide();
        }
    }
}
