/*
 * Abstract asset describing a level. Starting resources and restricted tasks are serialized here,
 * while subclasses supply the condition lists. Level copies Resources at start and watches
 * WinConditions.
 */
using System.Collections.Generic;
using Belmera.Game.Resources;
using Belmera.Game.TaskManagement;
using UnityEngine;

namespace Belmera.Game.Level
{
    public abstract class LevelConfig : ScriptableObject
    {
        // The level's resources and their counts at the start.
        [SerializeField] private List<ResourceValue> _resources = new List<ResourceValue>();
        [SerializeField] private List<Task> _restrictedTasks = new List<Task>();

        /// <summary>
        /// Level copies each value before changing counts, so these values stay as configured.
        /// </summary>
        public IEnumerable<ResourceValue> Resources => _resources;

        public List<Task> RestrictedTasks => _restrictedTasks;

        public abstract bool ResourcesAreLimited { get; }

        public abstract IEnumerable<string> CheatResourcesNames { get; }

        public abstract IEnumerable<LevelCondition> WinConditions { get; }

        public abstract IEnumerable<LevelCondition> LooseConditions { get; }

        public abstract IEnumerable<LevelCondition> Dialogs { get; }

        public abstract IEnumerable<LevelCondition> Tutorials { get; }
    }
}
