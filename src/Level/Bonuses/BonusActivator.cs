/*
 * Grants level bonuses at scene start from the active profile's persistent resources. For each
 * configured resource, the stored count picks one bonus from that resource's list and passes it to
 * the level singleton.
 */
using System;
using Profile;
using Belmera.Common.Profiles;
using Belmera.Game.Bonuses;
using Belmera.Game.Resources;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Level.Bonuses
{
    public class BonusActivator : MonoBehaviour
    {
        [SerializeField] private BonusByResource[] _bonusByResources;
        
        private void Awake()
        {
            foreach (BonusByResource bonus in _bonusByResources)
            {
                // The stored count works as a one-based tier: a count of 2 adds Bonuses[1], and a
                // count of 0 adds nothing.
                Int32 count = (Int32)SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>()
                    .GetPersistentResourceCount(bonus.Resource.name);
                if (count == 0) continue;
                SceneSingleton<Belmera.Game.Level.Level>.Instance.AddBonus(bonus.Bonuses[count - 1]);
            }
        }
        
        [Serializable]
        public class BonusByResource
        {
            [SerializeField] private Resource _resource;
            [SerializeField] private Bonus[] _bonuses;

            public Resource Resource => _resource;

            public Bonus[] Bonuses => _bonuses;
        }
    }
}
