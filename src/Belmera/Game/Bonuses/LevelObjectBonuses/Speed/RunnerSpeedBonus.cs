using Belmera.Game.LevelObject.Components.Worker;
using Belmera.Game.NavGraph;
using Belmera.Game.Resources;
using UnityEngine;

namespace Belmera.Game.Bonuses.LevelObjectBonuses.Speed
{
    // While active, runners (of one worker kind, or all when none is set) run Multiplier times faster.
    public class RunnerSpeedBonus : Bonus
    {
        [SerializeField] private float _multiplier = 1f;
        [SerializeField] private WorkerResource _workerResource;

        internal float Multiplier => _multiplier;

        internal bool AppliesTo(NavGraphAgent agent)
        {
            if (_workerResource == null)
            {
                return true;
            }
            var worker = agent.GetComponent<WorkerComponent>();
            return worker != null && worker.WorkerResource == _workerResource;
        }
    }
}
