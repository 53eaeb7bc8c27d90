/*
 * Marks a level object as a worker of one WorkerResource kind with a home graph point, and lets
 * the task manager find free workers. FreeWorkers searches the tagged scene objects anew on each
 * call, so a worker counts as free only while it carries the tag, matches the kind, holds no task
 * and its LevelObject is in the "AtBase" state.
 */
using System.Collections.Generic;
using System.Linq;
using Belmera.Game.LevelObject.Components.Runner;
using Belmera.Game.NavGraph;
using Belmera.Game.Resources;
using Belmera.Game.TaskManagement;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Worker
{
    // A worker of one kind, based at a graph point; free while "AtBase" with no task.
    public class WorkerComponent : MonoBehaviour
    {
        /// <summary>
        /// Only objects with this tag are ever seen by FreeWorkers.
        /// </summary>
        internal const string WorkerTag = "Emergency Worker";
        internal const string AtBaseState = "AtBase";

        [SerializeField] private WorkerResource _workerResource;
        [SerializeField] private NavGraphPoint _basePoint;

        public TaskInQueue CurrentTask { get; internal set; }

        internal WorkerResource WorkerResource => _workerResource;

        internal NavGraphPoint BasePoint => _basePoint;

        /// <summary>
        /// Looked up with GetComponent on every access; nothing is cached.
        /// </summary>
        internal LevelObject LevelObject => GetComponent<LevelObject>();

        internal RunnerComponent Runner => GetComponent<RunnerComponent>();

        internal static IEnumerable<WorkerComponent> FreeWorkers(WorkerResource workerResource)
        {
            return GameObject.FindGameObjectsWithTag(WorkerTag)
                .Select(worker => worker.GetComponent<WorkerComponent>())
                .Where(worker => worker != null && worker._workerResource == workerResource && worker.CurrentTask == null
                                 && worker.LevelObject.CurrentStateName == AtBaseState);
        }
    }
}
