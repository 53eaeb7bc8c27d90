/*
 * Runs one level scene. Init copies the configured starting resources, listens for condition
 * events and starts every win condition; OnDestroy undoes both. Update advances the level clock
 * while the level is started, unpaused and not finished. The same IsRunning flag gates bonus
 * timers, production, running and work in the other components. When a condition event finds all
 * win conditions complete, Finish dispatches the ending events once.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belmera.Common.Events;
using Belmera.Game.Bonuses;
using Belmera.Game.LevelObject.Components.Worker;
using Belmera.Game.Resources;
using Belmera.Utils.Singleton;
using Belmera.Utils.Tags;
using UnityEngine;

namespace Belmera.Game.Level
{
    // The level being played: its resources, time, bonuses and win conditions.
    public class Level : SceneSingleton<Level>
    {
        /// <summary>
        /// Must be set, because Init and OnDestroy read its resources and win conditions.
        /// </summary>
        [SerializeField] private LevelConfig _levelConfig;

        private readonly List<ResourceValue> _resources = new List<ResourceValue>();
        private bool _started;
        /// <summary>
        /// Set once, so LevelReady goes out on the first start only, even if Started is later reset
        /// and set again.
        /// </summary>
        private bool _ready;
        /// <summary>
        /// Set when the win conditions are met; it stops the clock and prevents a second finish.
        /// </summary>
        private bool _finished;

        public LevelConfig LevelConfig => _levelConfig;

        public float CurrentLevelTime { get; private set; }

        public bool Paused { get; set; }

        public bool IgnoreMouse { get; set; }

        // The first start makes the level ready to play.
        public bool Started
        {
            get => _started;
            set
            {
                _started = value;
                if (value && !_ready)
                {
                    _ready = true;
                    SceneSingleton<EventManager>.Instance.DispatchEvent(new LevelEvent(LevelEventType.LevelReady, this));
                }
            }
        }

        public IEnumerable<ResourceValue> OnLevelResources => _resources;

        internal bool IsRunning => Started && !Paused;

        /// <summary>
        /// Bonus adds itself here on activation and removes itself when its duration ends; a bonus
        /// activated twice is listed twice.
        /// </summary>
        internal List<Bonus> ActiveBonuses { get; } = new List<Bonus>();

        protected override void Init()
        {
            foreach (ResourceValue start in _levelConfig.Resources)
            {
                // These are new ResourceValue objects, so ModifyResourceCount changes these copies
                // and not the config's values.
                _resources.Add(new ResourceValue { Resource = start.Resource, Count = start.Count });
            }
            // Added before the conditions start, because a condition without a trigger dispatches
            // its event from inside StartListen.
            SceneSingleton<EventManager>.Instance.AddEventListener<LevelConditionEvent>(OnLevelConditionEvent);
            foreach (LevelCondition condition in _levelConfig.WinConditions)
            {
                condition.StartListen();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelConditionEvent>(OnLevelConditionEvent);
            foreach (LevelCondition condition in _levelConfig.WinConditions)
            {
                condition.StopListen();
            }
        }

        private void Update()
        {
            if (IsRunning && !_finished)
            {
                CurrentLevelTime += Time.deltaTime;
            }
        }

        // A worker resource counts the free workers of its kind.
        public float GetResourceCount(Resource resource)
        {
            if (resource is WorkerResource workerResource)
            {
                // Returns before the stored list is searched, so counts stored for a worker
                // resource are never read here.
                return WorkerComponent.FreeWorkers(workerResource).Count();
            }
            // A resource with no entry counts as 0.
            return _resources.FirstOrDefault(value => value.Resource == resource)?.Count ?? 0f;
        }

        public void ModifyResourceCount(ResourceValue resourceValue)
        {
            ModifyResourceCount(resourceValue.Resource, resourceValue.Count);
        }

        public void ModifyResourceCount(Resource resource, float delta)
        {
            ResourceValue value = _resources.FirstOrDefault(v => v.Resource == resource);
            if (value == null)
            {
                // An unknown resource gets an entry starting at 0. Counts are not clamped, so a
                // delta of -2 on an absent resource gives -2.
                value = new ResourceValue { Resource = resource };
                _resources.Add(value);
            }
            value.Count += delta;
            SceneSingleton<EventManager>.Instance.DispatchEvent(new ResourceValueEvent(ResourceValueEventType.Changed, value));
        }

        public void AddBonus(Bonus bonus)
        {
            bonus.Activate();
        }

        // The live level objects that carry any of the given tags.
        public void GetLevelObjectsByTags(TagCollection tags, ref List<LevelObject.LevelObject> levelObjects)
        {
            levelObjects.Clear();
            foreach (LevelObject.LevelObject levelObject in FindObjectsOfType<LevelObject.LevelObject>())
            {
                // Tags are tested one at a time, so a single shared tag is enough.
                if (tags.Tags.Any(tag => levelObject.TagCollection.Contains(new[] { tag })))
                {
                    levelObjects.Add(levelObject);
                }
            }
        }

        private void OnLevelConditionEvent(LevelConditionEvent levelConditionEvent)
        {
            // Every condition event re-checks all win conditions; a level without win conditions
            // never finishes.
            List<LevelCondition> winConditions = _levelConfig.WinConditions.ToList();
            if (_finished || winConditions.Count == 0 || !winConditions.All(condition => condition.IsComplete))
            {
                return;
            }
            // Set before the coroutine starts, so further events in the same frame cannot start a
            // second Finish.
            _finished = true;
            StartCoroutine(Finish());
        }

        // At the end of the frame, once what completed the conditions (a whole delivery, its task)
        // has been counted; FINISH first, so that meta rewards are counted before the result.
        private IEnumerator Finish()
        {
            yield return new WaitForEndOfFrame();
            SceneSingleton<EventManager>.Instance.DispatchEvent(new LevelEvent(LevelEventType.FINISH, this));
            SceneSingleton<EventManager>.Instance.DispatchEvent(new LevelEvent(LevelEventType.Success, this));
            SceneSingleton<EventManager>.Instance.DispatchEvent(new LevelEvent(LevelEventType.Done, this));
        }
    }
}
