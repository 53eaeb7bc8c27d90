/*
 * Carries each added task through one coroutine per job. AddTask picks free workers and a free
 * waypoint, takes the non-worker costs, marks target and workers busy and starts Run. Run sends
 * the workers along one shared path, drives the target's work, applies the result state, then pays
 * the resulting resources straight to the level or loads them on the first worker for the trip
 * home. CancelTask unwinds a job that has not begun its return trip.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belmera.Common.Events;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.Work;
using Belmera.Game.LevelObject.Components.Worker;
using Belmera.Game.Resources;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.TaskManagement
{
    // Runs each added task: workers run out along the graph, the target works, the target moves on
    // to the task's result state, and the workers carry the work's resources back to base.
    public class TaskManager : SceneSingleton<TaskManager>
    {
        /// <summary>
        /// A worker that lists no state of these names gets a null CurrentState, and its Animator
        /// plays the name itself.
        /// </summary>
        private const string RunState = "Run";
        private const string WorkState = "Work";
        private const string RunToBaseState = "RunToBase";

        private readonly List<Job> _jobs = new List<Job>();

        /// <summary>
        /// A job stays in _jobs from AddTask until Finish or CancelTask; after a cancel its return
        /// coroutine runs on without it.
        /// </summary>
        private class Job
        {
            public TaskInQueue Task;
            public WorkComponent Work;
            public WorkWaypoint Waypoint;
            public List<WorkerComponent> Workers;
            /// <summary>
            /// Where each worker stood when the task was added; the return trip ends there, not at
            /// the base point.
            /// </summary>
            public Dictionary<WorkerComponent, Vector2> Homes;
            public string PreviousState;
            public Coroutine Routine;
            /// <summary>
            /// Once set, a cancel calls CancelWork and no longer refunds the costs.
            /// </summary>
            public bool WorkStarted;
            /// <summary>
            /// Set when work has ended; CancelTask ignores the job from then on.
            /// </summary>
            public bool Returning;
        }

        // Callers check IsTaskAvailable first; a target works on one task at a time.
        public void AddTask(LevelObject.LevelObject target, Task task)
        {
            var work = target.GetComponent<WorkComponent>();
            // A target without a WorkComponent, or one already busy, is skipped with nothing paid.
            if (work == null || work.CurrentTask != null)
            {
                return;
            }
            var workers = new List<WorkerComponent>();
            foreach (TaskCost cost in task.GetCurrentCosts(target))
            {
                if (cost.Resource is WorkerResource workerResource)
                {
                    // The count is truncated, e.g. 2.7 takes 2, and fewer are taken when fewer are
                    // free.
                    workers.AddRange(WorkerComponent.FreeWorkers(workerResource).Take((int)cost.ResourceCount));
                }
            }
            WorkWaypoint waypoint = null;
            if (workers.Count > 0)
            {
                // Nearness is measured from the first worker's base only, and all workers share
                // this waypoint; none free aborts before anything is paid.
                waypoint = work.GetNearestFreeWaypointWithDistance(workers[0].BasePoint.AffectedEdges).point;
                if (waypoint == null)
                {
                    return;
                }
                waypoint.Occupied = true;
            }
            PayCosts(task, target, -1f);
            work.StopSelfWork();

            var job = new Job
            {
                Task = new TaskInQueue(target, task),
                Work = work,
                Waypoint = waypoint,
                Workers = workers,
                Homes = workers.ToDictionary(worker => worker, worker => (Vector2)worker.transform.position),
                PreviousState = target.CurrentStateName
            };
            _jobs.Add(job);
            work.CurrentTask = job.Task;
            foreach (WorkerComponent worker in workers)
            {
                worker.CurrentTask = job.Task;
            }
            // PreviousState was captured before this change, so a cancel can restore it.
            if (!string.IsNullOrEmpty(task.WorkState))
            {
                target.CurrentStateName = task.WorkState;
            }
            Dispatch(TaskManagerEventType.Added, job.Task);
            // StartCoroutine runs Run up to its first yield before returning, so with no workers
            // the work's first step runs here.
            job.Routine = StartCoroutine(Run(job));
            WorkersChanged(workers);
        }

        // Before the work starts the costs come back; the workers are called back in any case.
        public void CancelTask(TaskInQueue taskInQueue)
        {
            Job job = _jobs.Find(j => j.Task == taskInQueue);
            // Unknown jobs and jobs on their return trip cannot be cancelled.
            if (job == null || job.Returning)
            {
                return;
            }
            StopCoroutine(job.Routine);
            _jobs.Remove(job);
            if (job.WorkStarted)
            {
                job.Work.CancelWork();
            }
            else
            {
                // Sign 1 refunds, e.g. a cost of 5 taken as -5 in AddTask comes back as +5.
                PayCosts(job.Task.Task, job.Task.Target, 1f);
            }
            job.Work.CurrentTask = null;
            if (job.Waypoint != null)
            {
                job.Waypoint.Occupied = false;
            }
            // Restored only while the target is still in the work state, so a state set meanwhile
            // is kept.
            if (!string.IsNullOrEmpty(job.Task.Task.WorkState) && job.Task.Target.CurrentStateName == job.Task.Task.WorkState)
            {
                job.Task.Target.CurrentStateName = job.PreviousState;
            }
            foreach (WorkerComponent worker in job.Workers)
            {
                worker.CurrentTask = null;
            }
            // Only REMOVE is sent, without Finish, which marks the task as not completed.
            Dispatch(TaskManagerEventType.REMOVE, job.Task);
            StartCoroutine(ReturnToBase(job, null));
        }

        private IEnumerator Run(Job job)
        {
            if (job.Workers.Count > 0)
            {
                var pathStack = new Stack<Vector2>();
                SceneSingleton<NavGraph.NavGraph>.Instance.GetPath(job.Workers[0].BasePoint.AffectedEdges, job.Waypoint, pathStack, false);
                // A Stack enumerates in pop order, so the list runs from the first worker's base
                // to the waypoint; every worker follows it.
                List<Vector2> path = pathStack.ToList();
                foreach (WorkerComponent worker in job.Workers)
                {
                    worker.LevelObject.CurrentStateName = RunState;
                    worker.Runner.Run(path);
                }
                yield return new WaitUntil(() => job.Workers.All(worker => !worker.Runner.Running));
                foreach (WorkerComponent worker in job.Workers)
                {
                    worker.LevelObject.CurrentStateName = WorkState;
                }
            }

            job.WorkStarted = true;
            // The work enumerator is stepped inside this coroutine, so StopCoroutine on
            // job.Routine halts the work too.
            IEnumerator work = job.Work.Work();
            while (work.MoveNext())
            {
                yield return work.Current;
            }

            LevelObject.LevelObject target = job.Task.Target;
            // The resources depend on the state the target is in when work ends, read before
            // ResultState is applied.
            List<ResourceValue> resources = job.Work.GetResourcesForWorker(target.CurrentStateName).ToList();
            job.Returning = true;
            job.Work.CurrentTask = null;
            if (job.Waypoint != null)
            {
                job.Waypoint.Occupied = false;
            }
            if (!string.IsNullOrEmpty(job.Task.Task.ResultState))
            {
                target.CurrentStateName = job.Task.Task.ResultState;
            }
            SceneSingleton<EventManager>.Instance.DispatchEvent(new LevelObjectEvent(LevelObjectEventType.WORKED, target));
            SceneSingleton<EventManager>.Instance.DispatchEvent(new LevelObjectEvent(LevelObjectEventType.TaskFinished, target));

            if (job.Workers.Count == 0)
            {
                resources.ForEach(SceneSingleton<Level.Level>.Instance.ModifyResourceCount);
                Finish(job);
                yield break;
            }
            // Only the first worker carries the resources; Unload and Finish run on arrival,
            // before workers are set AtBase.
            job.Workers[0].Runner.Load(resources);
            IEnumerator back = ReturnToBase(job, () =>
            {
                job.Workers[0].Runner.Unload();
                Finish(job);
            });
            while (back.MoveNext())
            {
                yield return back.Current;
            }
        }

        // The workers run back; onArrival runs before they are "AtBase" again.
        private IEnumerator ReturnToBase(Job job, System.Action onArrival)
        {
            foreach (WorkerComponent worker in job.Workers)
            {
                worker.LevelObject.CurrentStateName = RunToBaseState;
                worker.Runner.RunBack(job.Homes[worker]);
            }
            yield return new WaitUntil(() => job.Workers.All(worker => !worker.Runner.Running));
            onArrival?.Invoke();
            foreach (WorkerComponent worker in job.Workers)
            {
                // With no task and the AtBase state, FreeWorkers can pick the worker again.
                worker.CurrentTask = null;
                worker.LevelObject.CurrentStateName = WorkerComponent.AtBaseState;
            }
            WorkersChanged(job.Workers);
        }

        private void Finish(Job job)
        {
            // Finish goes out before REMOVE, so listeners see completion before the task leaves
            // the queue.
            _jobs.Remove(job);
            Dispatch(TaskManagerEventType.Finish, job.Task);
            Dispatch(TaskManagerEventType.REMOVE, job.Task);
        }

        // Takes (sign -1) or gives back (sign 1) the costs that are not workers.
        private static void PayCosts(Task task, LevelObject.LevelObject target, float sign)
        {
            foreach (TaskCost cost in task.GetCurrentCosts(target))
            {
                if (!(cost.Resource is WorkerResource))
                {
                    SceneSingleton<Level.Level>.Instance.ModifyResourceCount(cost.Resource, sign * cost.ResourceCount);
                }
            }
        }

        // The count of free workers of a kind changed.
        private static void WorkersChanged(IEnumerable<WorkerComponent> workers)
        {
            // One event per distinct kind, e.g. three workers of two kinds give two events, each
            // with Level's count at that moment.
            foreach (WorkerResource workerResource in workers.Select(worker => worker.WorkerResource).Distinct())
            {
                var value = new ResourceValue
                {
                    Resource = workerResource,
                    Count = SceneSingleton<Level.Level>.Instance.GetResourceCount(workerResource)
                };
                SceneSingleton<EventManager>.Instance.DispatchEvent(new ResourceValueEvent(ResourceValueEventType.Changed, value));
            }
        }

        private static void Dispatch(TaskManagerEventType type, TaskInQueue taskInQueue)
        {
            SceneSingleton<EventManager>.Instance.DispatchEvent(new TaskInQueueEvent(type, taskInQueue));
        }
    }
}
