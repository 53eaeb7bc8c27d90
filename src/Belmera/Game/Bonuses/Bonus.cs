using System.Collections;
using Belmera.Common.Events;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.Bonuses
{
    // A bonus is active for Duration seconds of running level time; a Duration of 0 keeps it for
    // the rest of the level. Its effect is read from the level's active bonuses.
    public class Bonus : ScriptableObject
    {
        [SerializeField] private float _duration;

        public float Duration => _duration;

        public void Activate()
        {
            Level.Level level = SceneSingleton<Level.Level>.Instance;
            level.StartCoroutine(Run(level));
        }

        private IEnumerator Run(Level.Level level)
        {
            level.ActiveBonuses.Add(this);
            SceneSingleton<EventManager>.Instance.DispatchEvent(new BonusEvent(BonusEventType.Activated, this));
            if (_duration <= 0f)
            {
                yield break;
            }
            float time = 0f;
            while (time < _duration)
            {
                yield return null;
                if (level.IsRunning)
                {
                    time += Time.deltaTime;
                }
            }
            level.ActiveBonuses.Remove(this);
            SceneSingleton<EventManager>.Instance.DispatchEvent(new BonusEvent(BonusEventType.Deactivated, this));
        }
    }
}
