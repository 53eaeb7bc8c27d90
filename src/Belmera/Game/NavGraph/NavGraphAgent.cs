using System.Linq;
using Belmera.Game.Bonuses.LevelObjectBonuses.Speed;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.NavGraph
{
    // Moves at Speed times SpeedBonus; SpeedBonus is the product of the active runner speed bonuses.
    public class NavGraphAgent : MonoBehaviour
    {
        [SerializeField] private float _speed = 1f;

        public float Speed
        {
            get => _speed;
            set => _speed = value;
        }

        public float SpeedBonus => SceneSingleton<Level.Level>.Instance.ActiveBonuses.OfType<RunnerSpeedBonus>()
            .Where(bonus => bonus.AppliesTo(this))
            .Aggregate(1f, (product, bonus) => product * bonus.Multiplier);
    }
}
