/*
 * Opens a task menu for a level object when the left mouse button is released on it. Init finds
 * the base navigation point and subscribes the click handler, which closes any open menu and
 * applies tutorial and path-to-base checks. It then either queues a lone task directly or calls
 * Show. Show takes one cached item per task and clamps the menu inside the canvas with Align;
 * Clear returns those items to the cache. Clicking a working object with no tasks cancels its
 * unstarted task.
 */
using Level.Tutorial;
using Belmera.Common.Audio;
using Belmera.Common.Events;
using Belmera.Game.Level;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.AudioComponent;
using Belmera.Game.LevelObject.Components.Work;
using Belmera.Game.NavGraph;
using Belmera.Game.Resources;
using Belmera.Game.TaskManagement;
using Belmera.Utils.Cache;
using Belmera.Utils.Singleton;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Belmera.Common.Localization;
using UnityEngine.UI;

namespace Level.ContextMenu
{
    // менюшка для выбора задачи для левелоббжекта
    public class ContextMenu : SceneSingleton<ContextMenu>
    {
        /// <summary>
        /// Gets the object's task count when a click reaches the single-task or menu path, and from
        /// ShowContextMenu.
        /// </summary>
        public static Action<int> OnMenuShow;

        /// <summary>
        /// Align reads indices 0 to 3 directly, so at least four entries are needed.
        /// </summary>
        [Header("Отступы контекстного меню от краев экрана в последовательности:")]
        [Header("Слева, справа, сверху, снизу")]
        [SerializeField] private float[] offsets; // слева, справа, сверху,снизу
        
        // список кнопок задач с обозначением иконок
        [SerializeField] public List<ContextMenuButton> contextMenuButtons;
        
        /// <summary>
        /// With no object carrying this tag, FindGameObjectWithTag returns null and Init throws.
        /// </summary>
        [SerializeField] private string _baseTag;
        private NavGraphPoint _basePoint;
        
        /// <summary>
        /// Public so ContextMenuItem reuses it for unaffordable task clicks.
        /// </summary>
        [SerializeField] public AudioData TaskUnavailableSound;
        [SerializeField] private AudioData _levelObjectClick;

        [SerializeField] private GameObject _contextMenuItemPrefab;
        [SerializeField] private Transform _buttonsContainer;
        private CachablePrefab _contextMenuItemCachable;
        
        /// <summary>
        /// Items spawned by Show; Clear frees each back to the cache and empties the list.
        /// </summary>
        private List<CachablePrefab> _contextMenuItems;
        
        [SerializeField] private GameObject exitButton;
        
        public NavGraphPoint BasePoint => _basePoint;
        public GameObject ExitButton => exitButton;
        
        
        /// <summary>
        /// Set in OnEnable and read by Align.
        /// </summary>
        private RectTransform rect;

        protected override void Init()
        {
            _contextMenuItems = new List<CachablePrefab>();
            
            _contextMenuItemCachable = _contextMenuItemPrefab.GetComponent<CachablePrefab>();
            
            _basePoint = GameObject.FindGameObjectWithTag(_baseTag).GetComponent<NavGraphPoint>();
            
            EventManager.Instance.AddEventListener<LevelMouseEvent>(OnLevelMouseEventHandler);
        }

        protected override void OnDestroy()
        {
            EventManager.Instance?.RemoveEventListener<LevelMouseEvent>(OnLevelMouseEventHandler);
            base.OnDestroy();
        }

        private void OnEnable()
        {
            rect = GetComponent<RectTransform>();
        }

        private void OnLevelMouseEventHandler(LevelMouseEvent levelMouseEvent)
        {
            // обработка только в режиме игры
            if (!SceneSingleton<Belmera.Game.Level.Level>.Instance.Started)
                return;
            
            // разбираем только клики, отбрасывает остальные события, например, перетаскивание
            if (levelMouseEvent.EventSubtype != LevelMouseEventType.OnButtonLeftUp)
                return;
            
            // было возможно клонирование и случайный клик по ЛО пока менюшка не закрыта
            if (!SceneSingleton<TutorialUI>.Instance.IsOpen)
            {
                // Each release closes the previous menu first unless the tutorial panel is open,
                // so clicking another object swaps menus.
                Clear();
            }
            
            var levelObject = levelMouseEvent.Target as LevelObject;

            if (levelObject == null)
                return;
            
            // WorkComponent запомянается для проверки - можем ли мы добраться до клиента и он работает
            WorkComponent workComponent = levelObject.GetComponent<WorkComponent>();
            
            // Clicks are ignored during the start tutorial, or when the tutorial is on and a
            // non-empty RestrictedTasks shares no task with the object: with RestrictedTasks {A},
            // an object offering A and B passes but one offering only C does not.
            if (levelObject.CurrentState?.Tasks != null && levelObject.CurrentState.Tasks.Count > 0)
            {
                // Если обучение
                if (SceneSingleton<TutorialUI>.Instance.IsStartTutorial || 
                    (SceneSingleton<TutorialUI>.Instance.IsOn
                    && SceneSingleton<TutorialUI>.Instance.RestrictedTasks != null 
                    && SceneSingleton<TutorialUI>.Instance.RestrictedTasks.Length > 0 
                    && !levelObject.CurrentState.Tasks.Intersect(SceneSingleton<TutorialUI>.Instance.RestrictedTasks).Any()))
                    return;

                // Any overlap with a non-empty ProhibitedTasks list blocks the click.
                if (SceneSingleton<TutorialUI>.Instance.IsOn
                    && SceneSingleton<TutorialUI>.Instance.ProhibitedTasks != null 
                    && SceneSingleton<TutorialUI>.Instance.ProhibitedTasks.Length > 0 
                    && levelObject.CurrentState.Tasks.Intersect(SceneSingleton<TutorialUI>.Instance.ProhibitedTasks).Any())
                    return;

                // Если нет пути к базе
                if (workComponent == null ||
                    workComponent
                        .GetNearestFreeWaypointWithDistance(_basePoint.AffectedEdges)
                        .point == null
                    && workComponent.tag != "Victim")
                {
                    // Since && binds tighter than || above, a missing WorkComponent always lands
                    // here, while a Victim-tagged one passes even with no free waypoint.
                    SceneSingleton<AudioManager>.Instance.PlaySound(null, TaskUnavailableSound);
                    SceneSingleton<Tooltip>.Instance.Show(levelObject, SceneSingleton<LocalizationManager>.Instance.GetString("no_path"));
                    SceneSingleton<BlockedPathDrawer>.Instance.Show(workComponent, _basePoint);
                    return;
                }

                // если только одна задача, то присоединяем без ЛО
                if (levelObject.CurrentState.Tasks.Count == 1)
                {
                    // This level config list excludes tasks: a lone task in it makes the click do
                    // nothing, OnMenuShow included.
                    if (SceneSingleton<Belmera.Game.Level.Level>.Instance.LevelConfig.RestrictedTasks.Contains(levelObject.CurrentState.Tasks[0]))
                        return;

                    if (levelObject.CurrentState.Tasks[0].IsTaskAvailable(levelObject))
                    {
                        SceneSingleton<AudioManager>.Instance.PlaySound(null, _levelObjectClick);
                        SceneSingleton<TaskManager>.Instance.AddTask(levelObject, levelObject.CurrentState.Tasks[0]);
                    }
                    else
                    {
                        SceneSingleton<AudioManager>.Instance.PlaySound(null, TaskUnavailableSound);
                        var noHero = false;
                        // Each cost above the level's stock, say 3 wood needed with 1 held, fires
                        // a NoResourceEvent and a ContextMenuEvent.
                        foreach (TaskCost cost in levelObject.CurrentState.Tasks[0].GetCurrentCosts(levelObject))
                        {
                            if (SceneSingleton<Belmera.Game.Level.Level>.Instance.GetResourceCount(cost.Resource) <
                                cost.ResourceCount)
                            {
                                SceneSingleton<EventManager>.Instance.DispatchEvent(
                                    new NoResourceEvent(NoResourceEventType.NO_RESOURCE, cost.Resource));
                                SceneSingleton<EventManager>.Instance.DispatchEvent(new ContextMenuEvent(ContextMenuEventType.NO_RESOURCE, levelObject.gameObject));
                                // GetType() compares exact types, so only a cost whose resource is
                                // exactly WorkerResource switches the tooltip key to no_heroes.
                                if (cost.Resource.GetType() == typeof(WorkerResource)) noHero = true;
                            }
                        }
                        string text = noHero ? "no_heroes" : "no_resources";
                        SceneSingleton<Tooltip>.Instance.Show(levelObject,SceneSingleton<LocalizationManager>.Instance.GetString(text));
                    }

                    // если больше одной, то кликнули на самом ЛО и всё норм
                }
                else
                    Show(levelObject);

                OnMenuShow?.Invoke(levelObject.CurrentState.Tasks.Count);
                if (levelObject.CurrentState.Tasks.Count > 1)
                {
                    // Only a menu of two or more tasks shows the exit button; Clear hides it.
                    exitButton.SetActive(true);
                }
            }
            else if (workComponent != null)
            {
                if (workComponent.CurrentTask != null)
                {
                    // Only a task with no progress yet is cancelled, and not while the tutorial
                    // panel is open.
                    if (workComponent.WorkProgress < float.Epsilon)

                    {
                        if (SceneSingleton<TutorialUI>.Instance.IsOpen) return;
                        SceneSingleton<TaskManager>.Instance.CancelTask(workComponent.CurrentTask);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the menu without the click handler's tutorial, path and single-task checks and
        /// without clearing a menu already open.
        /// </summary>
        public void ShowContextMenu(LevelObject levelObject)
        {
            Show(levelObject);
            OnMenuShow?.Invoke(levelObject.CurrentState.Tasks.Count);
            if (levelObject.CurrentState.Tasks.Count > 1)
            {
                exitButton.SetActive(true);
            }
        }
        private void Show(LevelObject levelObject)
        {
            // Show targets the menu object itself, while NO_RESOURCE targets the clicked object.
            SceneSingleton<EventManager>.Instance.DispatchEvent(new ContextMenuEvent(ContextMenuEventType.Show, gameObject));
            // Starts at the screen point one world unit above the object; Align then shifts it
            // inside the margins.
            transform.position = Camera.main.WorldToScreenPoint(levelObject.transform.position + Vector3.up);

            foreach (Task task in levelObject.CurrentState.Tasks)
            {
                // Null and level-excluded tasks get no button, so there can be fewer items than
                // Tasks.Count.
                if (task == null || SceneSingleton<Belmera.Game.Level.Level>.Instance.LevelConfig.RestrictedTasks.Contains(task))
                    continue;

                GameObject item = SceneSingleton<PrefabsCache>.Instance.GetCachedInstanceForPrefab(_contextMenuItemCachable);
                item.GetComponent<ContextMenuItem>().Show(levelObject, task);
                // false keeps the item's local position, rotation and scale instead of its world
                // pose.
                item.transform.SetParent(_buttonsContainer, false);
                _contextMenuItems.Add(item.GetComponent<CachablePrefab>());
            }

            Align();
        }

        public void Clear()
        {
            foreach (CachablePrefab contextMenuItem in _contextMenuItems)
            {
                SceneSingleton<PrefabsCache>.Instance.FreeCachedInstance(contextMenuItem);
            }

            _contextMenuItems.Clear();

            // ContextMenuItem sets this flag while a button is hovered; resetting it here keeps
            // level mouse input from staying off after the menu closes.
            SceneSingleton<Belmera.Game.Level.Level>.Instance.IgnoreMouse = false;
            exitButton.SetActive(false);
        }
        
        // поиск спрайтов для задачи
        public List<Sprite> GetSpriteForTask(Task task)
        {
            // The first button listing the task wins; sprites come back as hover, normal, pressed,
            // which ContextMenuItem.Show reads by index. Null if no button lists it.
            foreach (var contextMenuButton in contextMenuButtons)
            {
                if (contextMenuButton.tasks.Contains(task))
                {
                    var sprites = new List<Sprite>();
                    sprites.Add(contextMenuButton.hover);
                    sprites.Add(contextMenuButton.normal);
                    sprites.Add(contextMenuButton.pressed);
                    return sprites;
                }
            }

            return null;
        }

        // доводка положения меню в экранных координатах
        private void Align()
        {
            RectTransform rectTransform = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
            float left, right, top, bottom;
            // в левом углу 0,0
            // спавним в центре
            left = offsets[0];
            right = rectTransform.sizeDelta.x - offsets[1];
            bottom = offsets[3];
            top = rectTransform.sizeDelta.y - offsets[2];
            
            // Right is checked before left and top before bottom, so a menu bigger than the free
            // area ends on the left and bottom margins. Example: canvas width 1920 and offsets[1]
            // 20 give right 1900; a 300-wide menu at x 1800 reaches 1950 and moves to 1750.
            if (rect.anchoredPosition.x + rect.sizeDelta.x / 2 > right)
                rect.anchoredPosition = new Vector2(right - rect.sizeDelta.x / 2, rect.anchoredPosition.y);
            
            if (rect.anchoredPosition.x - rect.sizeDelta.x / 2 < left)
                rect.anchoredPosition = new Vector2(left + rect.sizeDelta.x / 2, rect.anchoredPosition.y);

            if (rect.anchoredPosition.y + rect.sizeDelta.y / 2 > top)
                rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, top - rect.sizeDelta.y / 2);
            
            if (rect.anchoredPosition.y - rect.sizeDelta.y / 2 < bottom)
                rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, bottom + rect.sizeDelta.y / 2);
        }
    }
}
