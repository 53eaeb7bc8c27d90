/*
 * Drives the in-level tutorial prompts: it waits for a tutorial condition to reach its count,
 * shows a text window, then points arrows at level objects, context-menu entries or UI elements
 * until the player acts. OnLevelConditionEvent starts ShowTutorialWindow, which blocks the mouse
 * and, after ShowText, sets Time.timeScale to 0. The public Show method restores time and calls
 * ShowTutorial, which records the tutorial, exposes its restricted and prohibited tasks, starts
 * its close trigger and places arrows according to its tags. Level-object, task and trigger events
 * remove single arrows or call HideTutorial, which clears that state and dispatches a Hide event
 * with the tutorial's index. Turning tutorials off in Options deactivates the whole object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Profile;
using Belmera.Common.Events;
using Belmera.Common.Localization;
using Belmera.Common.Profiles;
using Belmera.Common.Triggers;
using Belmera.Game.Extensions;
using Belmera.Game.Level;
using Belmera.Game.LevelObject;
using Belmera.Game.Resources;
using Belmera.Game.TaskManagement;
using Belmera.Utils;
using Belmera.Utils.Singleton;
using Belmera.Utils.Tags;
using Level.Bonuses;
using Level.ContextMenu;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Level.Tutorial
{
    public class TutorialUI: SceneSingleton<TutorialUI>
    {
        /// <summary>
        /// The tutorial panel; its child Animator plays the ShowTutorialWindow and
        /// HideTutorialWindow clips.
        /// </summary>
        [SerializeField] private RectTransform _window;
        [SerializeField] private Image image;
        [SerializeField] private TextMeshProUGUI _text;
        /// <summary>
        /// Pool of pointer arrows, reused for every tutorial; the i-th target found by a placement
        /// method gets arrow i.
        /// </summary>
        [SerializeField] private RectTransform[] _arrows;
        [SerializeField] private Belmera.Common.Audio.AudioData _sound;

        /// <summary>
        /// The tutorial whose guidance is active; HideTutorial does nothing while this is null.
        /// </summary>
        private Tutorial _currentTutorial;
        private List<LevelObject> _levelObjects;
        /// <summary>
        /// Copied from the current tutorial in ShowTutorial and set back to null in HideContent.
        /// The restricted list also decides which context-menu items get arrows.
        /// </summary>
        private Task[] _restrictedTasks;
        private Task[] _prohibitedTasks;
        /// <summary>
        /// Tutorials already applied in this scene; OnLevelConditionEvent skips them, so each
        /// tutorial runs at most once per scene.
        /// </summary>
        private List<Tutorial> _showedTutorials;
        /// <summary>
        /// Maps each level object that has an arrow to its index in _arrows, so later events can
        /// hide that one arrow. Only InitArrowsPositions fills it, and ShowTutorial clears it
        /// first.
        /// </summary>
        private Dictionary<LevelObject, int> _arrowsByObjects;
        private ITriggerHandler _triggerHandler;
        /// <summary>
        /// Tutorial conditions in level-config order; a tutorial's position in this list is the
        /// index sent with TutorialEvent.
        /// </summary>
        private List<LevelCondition> _tutorials;
        /// <summary>
        /// Set when the window is scheduled and read by Show, which runs after the text has been
        /// displayed.
        /// </summary>
        private Tutorial _pendingTutorial;

        public Task[] RestrictedTasks => _restrictedTasks;
        public Task[] ProhibitedTasks => _prohibitedTasks;

        /// <summary>
        /// True while arrow or context-menu guidance is active; the placement methods and some tag
        /// branches set it, and every hide path clears it.
        /// </summary>
        private bool isOpen = false;
        /// <summary>
        /// True from the moment a condition fires until ShowTutorial runs; OnTutorialChange uses it
        /// to know that the mouse must be released.
        /// </summary>
        private bool isStartTutorial = false;
        
        /// <summary>
        /// Filled by the first SubstractResources tutorial, which stores the debris resource and
        /// its current count, then passes the negated count to SaveResource. The Separator branch
        /// later passes the same count back.
        /// </summary>
        private Resource debrisResource;
        private int debrisResourceCount;

        public bool IsOpen => isOpen;
        public bool IsStartTutorial => isStartTutorial;
        /// <summary>
        /// Read from the active profile at Init (a persistent "tutorial" count above Single.Epsilon
        /// means on) and updated by Options; OnLevelConditionEvent ignores everything while it is
        /// false.
        /// </summary>
        public bool IsOn;
        
        /// <summary>
        /// Makes the SubstractResources branch act only once, so a second run cannot overwrite the
        /// saved debris count with a value taken after it was already reduced.
        /// </summary>
        private bool isFirstSubstract = true;

        /// <summary>
        /// HideContent runs before the listeners are added, so the window and arrows start hidden.
        /// Each tutorial's StartListen is called after _tutorials is copied from the level config,
        /// so the count changes they report reach OnLevelConditionEvent.
        /// </summary>
        protected override void Init()
        {
            _showedTutorials = new List<Tutorial>();
            _levelObjects = new List<LevelObject>();
            _arrowsByObjects = new Dictionary<LevelObject, int>();
            
            HideContent();
            
            EventManager.Instance.AddEventListener<LevelConditionEvent>(OnLevelConditionEvent);
            EventManager.Instance.AddEventListener<LevelObjectEvent>(OnLevelObjectEvent);
            EventManager.Instance.AddEventListener<TaskInQueueEvent>(OnTaskManagerEvent);
            // Two handlers share TaskInQueueEvent; both run for every such event, one for
            // arrow-tracked targets and one for a fixed set of target states.
            EventManager.Instance.AddEventListener<TaskInQueueEvent>(OnTaskCompleteEvent);
            EventManager.Instance.AddEventListener<TriggerHandlerEvent>(OnTriggerEvent);
            Options.TutorialChangeHandler += OnTutorialChange;
            _tutorials = Belmera.Game.Level.Level.Instance.LevelConfig.Tutorials.ToList();
            IsOn = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().GetPersistentResourceCount("tutorial") > Single.Epsilon;
			
            foreach (LevelCondition levelCondition in _tutorials)
            {
                ((Tutorial) levelCondition)
                    .StartListen();
            }
            
            isOpen = false;
            isFirstSubstract = true;
            isStartTutorial = false;
        }

        /// <summary>
        /// Turning tutorials on only sets IsOn. Turning them off deactivates the GameObject and
        /// stops coroutines, which cancels a pending window or timed hide. It restores timeScale to
        /// 1 because ShowText may have paused the game, releases the mouse if a window was pending,
        /// and dispatches the OFF event.
        /// </summary>
        private void OnTutorialChange(bool isOn)
        {
            IsOn = isOn;
            if (!isOn)
            {
                gameObject.SetActive(false);
                StopAllCoroutines();
                isOpen = false;
                Time.timeScale = 1f;
                if (isStartTutorial)
                {
                    isStartTutorial = false;
                    Belmera.Game.Level.Level.Instance.IgnoreMouse = false;
                }
                EventManager.Instance.DispatchEvent(new TutorialChangeEvent(TutorialChangeEventType.OFF));
            }
        }
        
        /// <summary>
        /// On task completion, hides the arrow over the task's target and drops it from
        /// _arrowsByObjects. When the last tracked arrow goes, the tutorial hides. For example,
        /// with arrows on two objects, the first completion leaves one arrow and the second closes
        /// the tutorial.
        /// </summary>
        private void OnTaskManagerEvent(TaskInQueueEvent taskInQueueEvent)
        {
            if (taskInQueueEvent.EventSubtype != TaskManagerEventType.TaskComplete)
            {
                return;
            }
            if (_arrowsByObjects.Count == 0)
            {
                return;
            }
            if (!_arrowsByObjects.ContainsKey(taskInQueueEvent.Target.Target))
            {
                return;
            }

            _arrows[_arrowsByObjects[taskInQueueEvent.Target.Target]].gameObject.SetActive(false);
            _arrowsByObjects.Remove(taskInQueueEvent.Target.Target);
            if (_arrowsByObjects.Count == 0)
            {
                HideTutorial();
            }
        }
        /// <summary>
        /// While guidance is open, a completed task whose target is in one of the listed building,
        /// destroy or upgrade states closes the tutorial, whether or not that target had an arrow.
        /// </summary>
        private void OnTaskCompleteEvent(TaskInQueueEvent taskInQueueEvent)
        {
            if (taskInQueueEvent.EventSubtype == TaskManagerEventType.TaskComplete)
            {
                if (isOpen)
                {
                    if (taskInQueueEvent.Target.Target.CurrentStateName == "Build Workshop" ||
                        taskInQueueEvent.Target.Target.CurrentStateName == "Destroy" || 
                        taskInQueueEvent.Target.Target.CurrentStateName == "Build Kitchen" ||
                        taskInQueueEvent.Target.Target.CurrentStateName == "Build Separator" || 
                        taskInQueueEvent.Target.Target.CurrentStateName == "Build State HQ" ||
                        taskInQueueEvent.Target.Target.CurrentStateName == "Upgrade" ||
                        taskInQueueEvent.Target.Target.CurrentStateName == "UpgradeIdle")
                    {
                        isOpen = false;
                        HideTutorial();
                    }
                }
            }
        }
        /// <summary>
        /// The tag checks run one after another rather than as else-if, so an object with several
        /// tags can pass several blocks before the shared selection check at the end.
        /// </summary>
        private void OnLevelObjectEvent(LevelObjectEvent levelObjectEvent)
        {
            // For objects tagged Gizborn, any non-state event removes their arrow while restricted
            // tasks exist. If the object has no arrow, the method returns at once and the later
            // tag checks are skipped for this event.
            if (levelObjectEvent.Target.TagCollection.Contains("Gizborn".Yield().ToArray()))
            {
                if (levelObjectEvent.EventSubtype != LevelObjectEventType.StateEvent)
                {
                    if (_restrictedTasks is {Length: > 0})
                    {
                        if (!_arrowsByObjects.ContainsKey(levelObjectEvent.Target))
                        {
                            return;
                        }
                        _arrows[_arrowsByObjects[levelObjectEvent.Target]].gameObject.SetActive(false);
                        _arrowsByObjects.Remove(levelObjectEvent.Target);
                        if (_arrowsByObjects.Count == 0)
                        {
                            HideTutorial();
                        }
                    }
                }
            }
            // Objects tagged DozerAndMRE lose their arrow when they enter the Working state; an
            // untracked object also ends the whole method early.
            if (levelObjectEvent.Target.TagCollection.Contains("DozerAndMRE".Yield().ToArray()))
            {
                if(levelObjectEvent.EventSubtype == LevelObjectEventType.StateEvent)
                {
                    if (levelObjectEvent.Target.CurrentStateName == "Working")
                    {
                        if (!_arrowsByObjects.ContainsKey(levelObjectEvent.Target))
                        {
                            return;
                        }
                        _arrows[_arrowsByObjects[levelObjectEvent.Target]].gameObject.SetActive(false);
                        _arrowsByObjects.Remove(levelObjectEvent.Target);
                        if (_arrowsByObjects.Count == 0)
                        {
                            HideTutorial();
                        }
                    }
                }
            }
            // When a tagged site enters the matching build state, HideArrows only deactivates the
            // arrow objects. _arrowsByObjects and the current tutorial stay as they are until
            // another path hides the tutorial.
            if (levelObjectEvent.Target.TagCollection.Contains("ConstructionSite".Yield().ToArray()))
            {
                if (levelObjectEvent.EventSubtype == LevelObjectEventType.StateEvent)
                {
                    if (levelObjectEvent.Target.CurrentStateName == "Build Workshop")
                    {
                        HideArrows();
                    }
                }
            }
            if (levelObjectEvent.Target.TagCollection.Contains("ConstructionSite2".Yield().ToArray()))
            {
                if (levelObjectEvent.EventSubtype == LevelObjectEventType.StateEvent)
                {
                    if (levelObjectEvent.Target.CurrentStateName == "Build Separator")
                    {
                        HideArrows();
                    }
                }
            }
            if (levelObjectEvent.Target.TagCollection.Contains("ConstructionSite3".Yield().ToArray()))
            {
                if (levelObjectEvent.EventSubtype == LevelObjectEventType.StateEvent)
                {
                    if (levelObjectEvent.Target.CurrentStateName == "Build State HQ")
                    {
                        HideArrows();
                    }
                }
            }
            if (levelObjectEvent.Target.TagCollection.Contains("Kitchen".Yield().ToArray()))
            {
                if (levelObjectEvent.EventSubtype == LevelObjectEventType.StateEvent)
                {
                    if (levelObjectEvent.Target.CurrentStateName == "Build Kitchen")
                    {
                        HideArrows();
                    }
                }
            }
            if (levelObjectEvent.Target.TagCollection.Contains("Workshop1".Yield().ToArray()))
            {
                if (levelObjectEvent.EventSubtype == LevelObjectEventType.StateEvent)
                {
                    if (levelObjectEvent.Target.CurrentStateName == "Destroy")
                    {
                        HideArrows();
                    }
                }
            }
            if (levelObjectEvent.Target.TagCollection.Contains("UpgradeKitchen1".Yield().ToArray()))
            {
                if (levelObjectEvent.EventSubtype == LevelObjectEventType.StateEvent)
                {
                    if (levelObjectEvent.Target.CurrentStateName == "Upgrade" || levelObjectEvent.Target.CurrentStateName == "UpgradeIdle")
                    {
                        HideArrows();
                    }
                }
            }
            // Starting the resource subtraction on the workshop ends that tutorial fully, not just
            // its arrows.
            if (levelObjectEvent.Target.TagCollection.Contains("StartConvertWorkshop".Yield().ToArray()))
            {
                if (levelObjectEvent.EventSubtype == LevelObjectEventType.StateEvent)
                {
                    if (levelObjectEvent.Target.CurrentStateName == "SubstractResource")
                    {
                        HideArrows();
                        isOpen = false;
                        HideTutorial();
                    }
                }
            }
            if (levelObjectEvent.Target.TagCollection.Contains("StartSeparator".Yield().ToArray()))
            {
                if (levelObjectEvent.EventSubtype == LevelObjectEventType.StateEvent)
                {
                    if (levelObjectEvent.Target.CurrentStateName == "SubstractResource2")
                    {
                        HideArrows();
                        isOpen = false;
                        HideTutorial();
                    }
                }
            }
            
            // Shared path for every tag: selecting an object that carries an arrow removes that
            // arrow, and removing the last one hides the tutorial.
            if (levelObjectEvent.EventSubtype != LevelObjectEventType.SelectionEvent)
            {
                return;
            }
            if (_arrowsByObjects.Count == 0)
            {
                return;
            }
            if (!_arrowsByObjects.ContainsKey(levelObjectEvent.Target))
            {
                return;
            }

            _arrows[_arrowsByObjects[levelObjectEvent.Target]].gameObject.SetActive(false);
            _arrowsByObjects.Remove(levelObjectEvent.Target);
            if (_arrowsByObjects.Count == 0)
            {
                HideTutorial();
            }
        }
        /// <summary>
        /// Reacts only to count changes of a configured tutorial condition that has not been
        /// applied yet. The loop stops at the first match, so at most one window is scheduled per
        /// event.
        /// </summary>
        private void OnLevelConditionEvent(LevelConditionEvent levelConditionEvent)
        {
            if (!IsOn)
            {
                return;
            }
            
            if (levelConditionEvent.EventSubtype != LevelConditionEventType.CountChange)
            {
                return;
            }
            
            foreach (LevelCondition levelCondition in _tutorials)
            {
                if (levelConditionEvent.Target != levelCondition)
                {
                    continue;
                }

                if (_showedTutorials.Contains((Tutorial)levelCondition))
                {
                    continue;
                }

                // Fires when the count reaches NeededCount or drops to 0. For example, with
                // NeededCount 3, counts of 1 and 2 do nothing, 3 triggers, and a reset to 0 also
                // triggers.
                if (levelConditionEvent.Target.CurrentCount >= ((Tutorial) levelCondition).NeededCount || levelConditionEvent.Target.CurrentCount == 0)
                {
                    _pendingTutorial = (Tutorial) levelCondition;
                    isStartTutorial = true;
                    StartCoroutine(ShowTutorialWindow((Tutorial) levelCondition));
                }
                
                break;
            }
        }

        /// <summary>
        /// Deactivates the arrows without touching their rotations, the object map or isOpen.
        /// </summary>
        private void HideArrows()
        {
            foreach (var arrow in _arrows)
            {
                arrow.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Clears the active tutorial and its close trigger. _currentTutorial is nulled before the
        /// event is sent, so a handler that calls back in returns at the guard. The linear search
        /// turns the tutorial into its list position; for example, the third configured tutorial
        /// gives index 2.
        /// </summary>
        public void HideTutorial()
        {
            if (_currentTutorial == null)
            {
                return;
            }
            HideContent();
            if (_triggerHandler != null)
            {
                _triggerHandler.Stop();
                _triggerHandler = null;
            }
            var tutor = _currentTutorial;
            _currentTutorial = null;
            int index = -1;
            foreach (LevelCondition condition in _tutorials)
            {
                index++;
                if (condition == tutor)
                {
                    break;
                }
            }
            EventManager.Instance.DispatchEvent(new TutorialEvent(TutorialEventType.Hide,index));
            // The Level instance is null-checked here because this method is public and can be
            // reached outside ShowTutorial's checked path.
            if (Belmera.Game.Level.Level.Instance != null)
            {
                Belmera.Game.Level.Level.Instance.IgnoreMouse = false;
            }
            isOpen = false;
        }
        /// <summary>
        /// Resets the visible state only: it clears the task lists that other code reads through
        /// the properties, hides the window, and sets arrow rotations back to zero so the next
        /// placement starts from a known angle.
        /// </summary>
        private void HideContent()
        {
            _restrictedTasks = null;
            _prohibitedTasks = null;
            _window.gameObject.SetActive(false);
            // Passing true lets GetComponentInChildren find the Animator even though the window
            // was deactivated on the line above.
            _window.gameObject.GetComponentInChildren<Animator>(true).Play("HideTutorialWindow");

            foreach (RectTransform arrow in _arrows)
            {
                arrow.eulerAngles = Vector3.zero;
                arrow.gameObject.SetActive(false);
            }
            isOpen = false;
        }
        /// <summary>
        /// Waits 0.2 s of scaled time, then blocks mouse input on the level. A tutorial with text
        /// shows the window and hands over to ShowText, so arrows wait for Show. A tutorial without
        /// text goes straight to ShowTutorial, which releases the mouse again.
        /// </summary>
        private IEnumerator ShowTutorialWindow(Tutorial tutorial)
        {
            yield return new WaitForSeconds(0.2f);
            Belmera.Game.Level.Level.Instance.IgnoreMouse = true;
            if (!string.IsNullOrEmpty(tutorial.Text))
            {
                // The sprite changes only when the tutorial has one; otherwise the previous
                // tutorial's image stays.
                if (tutorial.Image != null)
                {
                    image.sprite = tutorial.Image;
                }

                _window.gameObject.SetActive(true);
                // No includeInactive flag is needed here, since the window was activated just
                // before.
                _window.gameObject.GetComponentInChildren<Animator>().Play("ShowTutorialWindow");
                StartCoroutine(ShowText(tutorial));
            }
            else
            {
                ShowTutorial(tutorial);
            }
        }
        /// <summary>
        /// Sets the localized text after the show animation's delay, then freezes the game. From
        /// then on, waits that must still pass use realtime.
        /// </summary>
        private IEnumerator ShowText(Tutorial tutorial)
        {
            yield return new WaitForSeconds(0.25f);
            _text.text = LocalizationManager.Instance.GetString(tutorial.Text);
            Time.timeScale = 0f;
        }
        /// <summary>
        /// Entry point for dismissing the text window. timeScale is restored before ShowTutorial
        /// starts its own coroutines.
        /// </summary>
        public void Show()
        {
            Time.timeScale = 1f;
            ShowTutorial(_pendingTutorial);
        }
        /// <summary>
        /// Closes the text window, then replaces any previous guidance with the given tutorial's.
        /// It records the tutorial as shown, copies its task lists, starts its close trigger and
        /// chooses a placement from its tags; the first matching branch wins. Last, it dispatches a
        /// Show event carrying the tutorial's index in _tutorials.
        /// </summary>
        private void ShowTutorial(Tutorial tutorial)
        {
            isStartTutorial = false;
            Belmera.Game.Level.Level.Instance.IgnoreMouse = false;
            _window.gameObject.GetComponentInChildren<Animator>(true).Play("HideTutorialWindow");
            _text.text = string.Empty;
            // The window is deactivated only after the hide clip has had 0.17 s of realtime to
            // play.
            StartCoroutine(HideTutorialWindow());
            
            if (Belmera.Game.Level.Level.Instance == null)
            {
                return;
            }
            // This must come before the task lists are copied, because HideContent sets them to
            // null and clears isOpen.
            HideContent();
            Tooltip.Instance.Hide();
            // Cleared before any InitArrowsPositions call, because Dictionary.Add throws on a key
            // that is already present.
            _arrowsByObjects.Clear();
            _showedTutorials.Add(tutorial);
            _currentTutorial = tutorial;
            _restrictedTasks = _currentTutorial.RestrictedTasks;
            _prohibitedTasks = _currentTutorial.ProhibitedTasks;
            // The handler is kept so HideTutorial can stop it, and so OnTriggerEvent can tell this
            // trigger apart from others.
            if (tutorial.CloseTrigger != null)
            {
                _triggerHandler = tutorial.CloseTrigger.GetHandler();
                _triggerHandler.Start();
            }
            // Order matters: a tutorial tagged both Workshop1 and Workshop takes the Workshop1
            // branch and never reaches the context-menu branch.
            if (tutorial.TagCollection.Contains("SARDogBase".Yield().ToArray()))
            {
                InitArrowsPositions(tutorial.TagCollection, Vector3.up / 2f, Quaternion.identity);
            }
            else if (tutorial.TagCollection.Contains("Workshop1".Yield().ToArray()) || tutorial.TagCollection.Contains("KitchenResource".Yield().ToArray()))
            {
                InitArrowsPositions(tutorial.TagCollection, Vector3.up / 2f, Quaternion.identity);
                // Alongside the arrows, this branch passes 40 of the MRE resource to SaveResource.
                ResourceMarket.SaveResource(ResourceMarket.GetResourceInGame("MRE"), 40);
            }
            else if (tutorial.TagCollection.Contains("Goals".Yield().ToArray()))
            {
                // UI placements add the offset directly to the element's transform position,
                // unlike InitArrowsPositions, which projects world positions through Camera.main.
                InitArrowsPositionsUI<LevelGoalsContainer>(Vector3.up * 150f, Quaternion.identity);
            }
            else if (tutorial.TagCollection.Contains("Workshop".Yield().ToArray()) || tutorial.TagCollection.Contains("DestroyWorkshop".Yield().ToArray()) || tutorial.TagCollection.Contains("StartConvertWorkshop".Yield().ToArray()))
            {
                InitArrowsPositionsContextMenu(Vector3.up * 100f, Quaternion.identity);
            }
            else if (tutorial.TagCollection.Contains("BuildKitchen".Yield().ToArray()) || tutorial.TagCollection.Contains("BuildSeparator".Yield().ToArray()) || tutorial.TagCollection.Contains("BuildHQ".Yield().ToArray()))
            {
                // Rotating 180° about z flips the arrow so it points up at items while sitting
                // below them.
                InitArrowsPositionsContextMenu(Vector3.down * 100f, Quaternion.Euler(0f, 0f, 180f));
            }
            else if (tutorial.TagCollection.Contains("UpgradeKitchen1".Yield().ToArray()))
            {
                InitArrowsPositionsContextMenu(Vector3.right * 100f, Quaternion.Euler(0f, 0f, -90f));
            }
            else if (tutorial.TagCollection.Contains("ProgressBar".Yield().ToArray()))
            {
                InitArrowsPositionsUI<WoodProgressBar>(Vector3.down * 50f, Quaternion.Euler(0f, 0f, 180f));
                // The progress-bar hint closes itself after 5 s of realtime unless something else
                // hides it first.
                StartCoroutine(HideTutorialAfterTime(5f));
            }
            else if (tutorial.TagCollection.Contains("SubstractResources".Yield().ToArray()))
            {
                // Only the first SubstractResources tutorial acts: it saves the debris count,
                // passes its negation to SaveResource and closes immediately without arrows. Later
                // ones leave the tutorial open with nothing shown.
                if (isFirstSubstract)
                {
                    debrisResource = ResourceMarket.GetResourceInGame("Debris");
                    debrisResourceCount = (int)Belmera.Game.Level.Level.Instance.GetResourceCount(debrisResource);
                    ResourceMarket.SaveResource(debrisResource, -debrisResourceCount);
                    isFirstSubstract = false;
                    HideTutorial();
                }
            }
            else if (tutorial.TagCollection.Contains("DebrisAndGirders".Yield().ToArray()))
            {
                InitArrowsPositionsUI<DebrisAndGirders>(Vector3.down * 100f, Quaternion.Euler(0f, 0f, 180f));
                StartCoroutine(HideTutorialAfterTime(3f));
            }
            else if (tutorial.TagCollection.Contains("BonusAdrenaline".Yield().ToArray()))
            {
                InitArrowsPositionsUI<BonusButton>(Vector3.left * 100f, Quaternion.Euler(0f, 0f, 90f));
            }
            else if (tutorial.TagCollection.Contains("BonusOvertime".Yield().ToArray()))
            {
                InitArrowsPositionsUI<Overtime>(Vector3.left * 100f, Quaternion.Euler(0f, 0f, 90f));
            }
            else if (tutorial.TagCollection.Contains("BonusThereIsStill".Yield().ToArray()))
            {
                // The bonus object is activated and set ready first, because FindObjectsOfType
                // only returns active objects, so InitArrowsPositionsUI could not find it
                // otherwise.
                FindObjectOfType<ThereIsStillDetectorTutor>().thereIsStill.SetActive(true);
                FindObjectOfType<ThereIsStill>().gameObject.GetComponent<BonusButton>().SetStateReady();
                InitArrowsPositionsUI<ThereIsStill>(Vector3.up * 40f +Vector3.right* 50f, Quaternion.Euler(0f, 0f, 90f));
            }
            else if (tutorial.TagCollection.Contains("Separator".Yield().ToArray()) ||
                     tutorial.TagCollection.Contains("StartSeparator".Yield().ToArray()))
            {
                // The context menu is opened for the first tagged object before
                // InitArrowsPositionsContextMenu runs, since that method searches the scene for
                // live ContextMenuItem objects. The saved debris count is passed back to
                // SaveResource here.
                Belmera.Game.Level.Level.Instance.GetLevelObjectsByTags(tutorial.TagCollection, ref _levelObjects);
                FindObjectOfType<ContextMenu.ContextMenu>().ShowContextMenu(_levelObjects[0]);
                ResourceMarket.SaveResource(debrisResource, debrisResourceCount);
                InitArrowsPositionsContextMenu(Vector3.up * 100f, Quaternion.identity);
            }
            else if (tutorial.TagCollection.Contains("ConstructionSite2".Yield().ToArray()))
            {
                InitArrowsPositions(tutorial.TagCollection, Vector3.up / 2f, Quaternion.identity);
                // Besides the arrow over the site, this passes 50 of the Debris resource to
                // SaveResource; the ConstructionSite3 branch passes 30 Debris and 30 MRE.
                ResourceMarket.SaveResource(ResourceMarket.GetResourceInGame("Debris"), 50);
            }
            else if (tutorial.TagCollection.Contains("ConstructionSite3".Yield().ToArray()))
            {
                InitArrowsPositions(tutorial.TagCollection, Vector3.up / 2f, Quaternion.identity);
                ResourceMarket.SaveResource(ResourceMarket.GetResourceInGame("Debris"), 30);
                ResourceMarket.SaveResource(ResourceMarket.GetResourceInGame("MRE"), 30);
            }
            else if (tutorial.TagCollection.Contains("BuildVehicleHangar".Yield().ToArray()))
            {
                isOpen = true;
                // Offsetting right and rotating -90° places the arrow beside the hangar and points
                // it sideways.
                InitArrowsPositions(tutorial.TagCollection, Vector3.right, Quaternion.Euler(0f, 0f, -90f));
            }
            else if (tutorial.TagCollection.Contains("FallingTrain".Yield().ToArray()))
            {
                isOpen = true;
                InitArrowsPositions(tutorial.TagCollection, Vector3.up / 2f + Vector3.right, Quaternion.identity);
            }
            else if (tutorial.TagCollection.Contains("WaterTank".Yield().ToArray()))
            {
                InitArrowsPositions(tutorial.TagCollection, Vector3.up, Quaternion.identity);
            }
            else if (tutorial.TagCollection.Contains("Harbour".Yield().ToArray()))
            {
                InitArrowsPositions(tutorial.TagCollection, 1.5f * Vector3.up, Quaternion.identity);
            }
            else if (tutorial.TagCollection.Contains("VictimDrown".Yield().ToArray()))
            {
                InitArrowsPositions(tutorial.TagCollection, Vector3.up, Quaternion.identity);
            }
            else if (tutorial.TagCollection.Contains("OnlyText".Yield().ToArray()))
            {
                // Text-only tutorials end as soon as the text window is dismissed.
                HideTutorial();
            }
            else if (!tutorial.TagCollection.Contains("Empty".Yield().ToArray()))
            {
                InitArrowsPositions(tutorial.TagCollection, Vector3.up / 2f, Quaternion.identity);
            }

            int index = -1;
            foreach (LevelCondition condition in _tutorials)
            {
                index++;
                if (condition == tutorial)
                {
                    break;
                }
            }
            EventManager.Instance.DispatchEvent(new TutorialEvent(TutorialEventType.Show, index));
        }
        /// <summary>
        /// Uses realtime so the deactivation happens on schedule whatever the current timeScale is.
        /// </summary>
        private IEnumerator HideTutorialWindow()
        {
            yield return new WaitForSecondsRealtime(0.17f);
            _window.gameObject.SetActive(false);
        }
        /// <summary>
        /// Captures the tutorial at start and hides only if it is still current. For example, if a
        /// ProgressBar hint is closed after 2 s and another tutorial opens, the check fails at 5 s
        /// and the new one stays.
        /// </summary>
        private IEnumerator HideTutorialAfterTime(float waitTime)
        {
            var tutorial = _currentTutorial;
            yield return new WaitForSecondsRealtime(waitTime);
            if (_currentTutorial == tutorial) HideTutorial();
        }
        /// <summary>
        /// Collects the tagged level objects into the reused _levelObjects list. For each object,
        /// it projects the world position plus offset through Camera.main to a screen point for the
        /// UI arrow, then records the object-to-arrow mapping so events can later hide arrows one
        /// at a time. Object i always takes arrow i.
        /// </summary>
        private void InitArrowsPositions(TagCollection tagCollection, Vector3 offset, Quaternion quaternion)
        {
            isOpen = true;
            Belmera.Game.Level.Level.Instance.GetLevelObjectsByTags(tagCollection, ref _levelObjects);
            if (_levelObjects.Count > 0)
            {
                for (var i = 0; i < _levelObjects.Count; i++)
                {
                    RectTransform arrow = _arrows[i];
                    try
                    {
                        arrow.rotation = quaternion;
                        arrow.position = Camera.main.WorldToScreenPoint(_levelObjects[i].transform.position + offset);
                    }
                    catch (Exception)
                    {
                        arrow.rotation = quaternion;
                        arrow.position = Camera.main.WorldToScreenPoint(_levelObjects[i].transform.position + offset);
                    }
                    arrow.gameObject.SetActive(true);
                    _arrowsByObjects.Add(_levelObjects[i], i);
                }
            }
        }
        /// <summary>
        /// Puts arrows on context-menu items whose task is in _restrictedTasks, and disables every
        /// other item and the menu's exit button, so only the highlighted choices can be taken.
        /// This relies on _restrictedTasks having been copied from the tutorial first. These arrows
        /// are not tracked in _arrowsByObjects, so only HideArrows or HideContent removes them.
        /// </summary>
        private void InitArrowsPositionsContextMenu(Vector3 offset, Quaternion quaternion)
        {
            ContextMenuItem[] menuItems = FindObjectsOfType<ContextMenuItem>();
            
            var i = 0;
            foreach (var menuItem in menuItems)
            {
                if (_restrictedTasks.Contains(menuItem.Task))
                {
                    _arrows[i].position = menuItem.transform.position + offset;
                    _arrows[i].rotation = quaternion;
                    _arrows[i].gameObject.SetActive(true);
                    i++;
                }
                else
                {
                    menuItem.Button.interactable = false;
                }
            }

            FindObjectOfType<ContextMenu.ContextMenu>().ExitButton.GetComponent<Button>().interactable = false;
            isOpen = true;
        }
        
        /// <summary>
        /// Places one arrow on each active T in the scene, in the order FindObjectsOfType returns
        /// them. It neither tracks the arrows nor sets isOpen.
        /// </summary>
        private void InitArrowsPositionsUI<T>(Vector3 offset, Quaternion quaternion) where T : MonoBehaviour
        {
            var menuItems = FindObjectsOfType<T>();
            
            var i = 0;
            foreach (var menuItem in menuItems)
            {
                _arrows[i].position = menuItem.transform.position + offset;
                _arrows[i].rotation = quaternion;
                _arrows[i].gameObject.SetActive(true);
                i++;
            }
        }
        /// <summary>
        /// Only a HandlerTriggered event from the current tutorial's own close trigger hides it;
        /// events from other handlers are ignored.
        /// </summary>
        private void OnTriggerEvent(TriggerHandlerEvent triggerHandlerEvent)
        {
            if (_triggerHandler == null)
            {
                return;
            }
            if (_triggerHandler != triggerHandlerEvent.Target)
            {
                return;
            }
            if (triggerHandlerEvent.EventSubtype != TriggerHandlerEventType.HandlerTriggered)
            {
                return;
            }
            HideTutorial();
        }
        /// <summary>
        /// Undoes everything Init registered, including each tutorial's listening. The
        /// null-conditional calls skip removal when EventManager.Instance is already gone.
        /// </summary>
        private void OnDestroy()
        {
            EventManager.Instance?.RemoveEventListener<LevelObjectEvent>(OnLevelObjectEvent);
            EventManager.Instance?.RemoveEventListener<LevelConditionEvent>(OnLevelConditionEvent);
            EventManager.Instance?.RemoveEventListener<TriggerHandlerEvent>(OnTriggerEvent);
            EventManager.Instance?.RemoveEventListener<TaskInQueueEvent>(OnTaskManagerEvent);
            EventManager.Instance?.RemoveEventListener<TaskInQueueEvent>(OnTaskCompleteEvent);
            Options.TutorialChangeHandler -= OnTutorialChange;
            foreach (Tutorial tutorial in _tutorials)
            {
                tutorial.StopListen();
            }
        }
    }
}
