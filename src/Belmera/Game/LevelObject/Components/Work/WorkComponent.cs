/*
 * Holds the work state of a level object, advanced by the Work coroutine. Work runs either for a
 * task assigned through CurrentTask or, while no task is set, on its own when the object's state
 * is marked SelfWork. Self-work gives that state's resources to the level and moves the object to
 * the state's next state. Waypoints let callers pick the nearest free spot by graph distance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belmera.Common.Events;
using Belmera.Game.NavGraph;
using Belmera.Game.Resources;
using Belmera.Game.TaskManagement;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Work
{
    // Work on a level object: done by a worker's task or, in self-work states, by the object itself.
    public class WorkComponent : MonoBehaviour
    {
        /// <summary>
        /// Raised from Start for each component; because it is static, subscribers learn of
        /// components without holding any instance.
        /// </summary>
        public static event Action<WorkComponent> AddWorkComponentHandler;

        /// <summary>
        /// Seconds of running level time per work; 0 or less completes on the first running frame.
        /// </summary>
        [SerializeField] private float _workTime;
        [SerializeField] private List<WorkWaypoint> _waypoints = new List<WorkWaypoint>();
        [SerializeField] private List<ResourcesForWorker> _resourcesForWorker = new List<ResourcesForWorker>();

        private Coroutine _selfWork;
        private TaskInQueue _currentTask;

        public float WorkTime => _workTime;

        public float WorkProgress { get; private set; }

        public WorkStateType CurrentStateType { get; private set; }

        // A new task starts from no progress.
        public TaskInQueue CurrentTask
        {
            get => _currentTask;
            // Setting null leaves progress and state type as they are.
            internal set
            {
                _currentTask = value;
                if (value != null)
                {
                    WorkProgress = 0f;
                    CurrentStateType = WorkStateType.Idle;
                }
            }
        }

        public LevelObject LevelObject => GetComponent<LevelObject>();

        private void OnEnable()
        {
            SceneSingleton<EventManager>.Instance.AddEventListener<LevelObjectEvent>(OnLevelObjectEvent);
        }

        private void OnDisable()
        {
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelObjectEvent>(OnLevelObjectEvent);
        }

        private void Start()
        {
            AddWorkComponentHandler?.Invoke(this);
        }

        // The free waypoint nearest to the edges' origin along the graph; null point when none is reachable.
        public (WorkWaypoint point, float) GetNearestFreeWaypointWithDistance(NavGraphEdges edges, bool passBlocked = false)
        {
            // The search result maps reachable graph points to steps; a waypoint whose point is
            // absent cannot be reached and is skipped.
            var distances = SceneSingleton<NavGraph.NavGraph>.Instance.Search(edges, passBlocked);
            WorkWaypoint nearest = null;
            float nearestDistance = float.MaxValue;
            foreach (WorkWaypoint waypoint in _waypoints)
            {
                if (waypoint.Occupied || !distances.TryGetValue(waypoint.Point, out NavGraph.NavGraph.Step step))
                {
                    continue;
                }
                // Adds the graph distance to the waypoint's graph point and the straight line from
                // there to the waypoint's own position; a step of 5 and an offset of 1 give 6.
                float distance = step.Distance + Vector2.Distance(waypoint.Point.transform.position, waypoint.Position);
                // The comparison is strict, so the earlier waypoint wins a tie; if none is found
                // the result is null and float.MaxValue.
                if (distance < nearestDistance)
                {
                    nearest = waypoint;
                    nearestDistance = distance;
                }
            }
            return (nearest, nearestDistance);
        }

        // The stored values: changing their Count changes what later work gives.
        public IEnumerable<ResourceValue> GetResourcesForWorker(string state)
        {
            // Entries for the same state are joined in list order; an unknown state gives an empty
            // sequence.
            return _resourcesForWorker.Where(entry => entry.State == state).SelectMany(entry => entry.Resources);
        }

        public bool HasResorcesForWorker()
        {
            return GetResourcesForWorker(LevelObject.CurrentStateName).Any();
        }

        // Progress runs from 0 to 1 over WorkTime while the level runs.
        internal IEnumerator Work()
        {
            // Each call starts from 0, and StateChanged is also dispatched on every progress step.
            WorkProgress = 0f;
            CurrentStateType = WorkStateType.Working;
            Dispatch(WorkComponentEventType.StateChanged);
            while (WorkProgress < 1f)
            {
                yield return null;
                if (!SceneSingleton<Level.Level>.Instance.IsRunning)
                {
                    continue;
                }
                // With WorkTime 4 and deltaTime 0.5, progress rises 0.125 per running frame and
                // completes after 8 frames.
                WorkProgress = _workTime > 0f ? Mathf.Min(1f, WorkProgress + Time.deltaTime / _workTime) : 1f;
                Dispatch(WorkComponentEventType.StateChanged);
            }
            CurrentStateType = WorkStateType.Completed;
            Dispatch(WorkComponentEventType.Completed);
        }

        internal void CancelWork()
        {
            // Only resets state and dispatches; it does not stop a running Work coroutine.
            WorkProgress = 0f;
            CurrentStateType = WorkStateType.Idle;
            Dispatch(WorkComponentEventType.Canceled);
        }

        internal void StopSelfWork()
        {
            if (_selfWork == null)
            {
                return;
            }
            StopCoroutine(_selfWork);
            _selfWork = null;
            CancelWork();
        }

        private void OnLevelObjectEvent(LevelObjectEvent levelObjectEvent)
        {
            // && binds tighter than ||, so this ignores events for other objects, all events while
            // a task is set, and subtypes other than StateChanged and LevelObjectInited.
            if (levelObjectEvent.Target != LevelObject || CurrentTask != null ||
                levelObjectEvent.EventSubtype != LevelObjectEventType.StateChanged &&
                levelObjectEvent.EventSubtype != LevelObjectEventType.LevelObjectInited)
            {
                return;
            }
            // Any self-work of the previous state is canceled before the new state is examined.
            StopSelfWork();
            LevelObjectState state = levelObjectEvent.Target.CurrentState;
            if (state != null && state.SelfWork)
            {
                _selfWork = StartCoroutine(SelfWork(state));
            }
        }

        // The state's resources go straight to the level.
        private IEnumerator SelfWork(LevelObjectState state)
        {
            // Work is stepped inline, so its yields pass through this coroutine and stopping
            // _selfWork stops both.
            IEnumerator work = Work();
            while (work.MoveNext())
            {
                yield return work.Current;
            }
            // Cleared before the state changes. If that change leads back to OnLevelObjectEvent,
            // StopSelfWork then does not cancel finished work, and self-work of the next state can
            // start.
            _selfWork = null;
            foreach (ResourceValue resource in GetResourcesForWorker(state.Name))
            {
                SceneSingleton<Level.Level>.Instance.ModifyResourceCount(resource);
            }
            LevelObject levelObject = LevelObject;
            // An empty NextState keeps the object in the state it just worked in.
            levelObject.CurrentStateName = string.IsNullOrEmpty(state.NextState) ? state.Name : state.NextState;
            SceneSingleton<EventManager>.Instance.DispatchEvent(new LevelObjectEvent(LevelObjectEventType.WORKED, levelObject));
            SceneSingleton<EventManager>.Instance.DispatchEvent(new LevelObjectEvent(LevelObjectEventType.TaskFinished, levelObject));
        }

        private void Dispatch(WorkComponentEventType type)
        {
            SceneSingleton<EventManager>.Instance.DispatchEvent(new WorkComponentEvent(type, this));
        }

        [Serializable]
        public class ResourcesForWorker
        {
            [SerializeField] private string _state;
            [SerializeField] private List<ResourceValue> _resources = new List<ResourceValue>();

            public string State => _state;

            public List<ResourceValue> Resources => _resources;
        }
    }
}
