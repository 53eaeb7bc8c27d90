using System.Collections.Generic;
using System.Linq;
using Belmera.Game.Resources;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.TaskManagement
{
    // A job a worker does on a level object: what it costs and the state the object moves on to.
    public class Task : ScriptableObject
    {
        [SerializeField] private List<TaskCost> _costs = new List<TaskCost>();
        // The object's state while the task is queued and worked (empty: unchanged).
        [SerializeField] private string _workState;
        [SerializeField] private string _resultState;

        internal string WorkState => _workState;

        internal string ResultState => _resultState;

        // Offered by the target's current state, and every cost can be paid.
        public bool IsTaskAvailable(LevelObject.LevelObject target)
        {
            return target.CurrentState != null && target.CurrentState.Tasks.Contains(this)
                && GetCurrentCosts(target).All(cost =>
                    SceneSingleton<Level.Level>.Instance.GetResourceCount(cost.Resource) >= cost.ResourceCount);
        }

        public IEnumerable<TaskCost> GetCurrentCosts(LevelObject.LevelObject target)
        {
            return _costs;
        }
    }
}
