/*
 * Turns on passive upgrade bonuses when enabled, based on the active profile's stored upgrade
 * levels. Each upgrade key has its own list of bonuses. The level picks one entry, and the dog
 * list also gets a second entry two places further on.
 */
using Profile;
using Belmera.Common.Profiles;
using Belmera.Game.Bonuses;
using Belmera.Utils.Singleton;
using System.Collections.Generic;
using UnityEngine;

public class PassiveBonusController : MonoBehaviour
{
    /// <summary>
    /// Each list is indexed by upgrade level minus one. Entry 0 is the level-1 bonus.
    /// </summary>
    [SerializeField] List<Bonus> boatBonuses;
    [SerializeField] List<Bonus> buildingBonuses;
    [SerializeField] List<Bonus> dogBonuses;
    [SerializeField] List<Bonus> emergencyBonuses;
    [SerializeField] List<Bonus> firemanBonuses;
    [SerializeField] List<Bonus> heliBonuses;
    [SerializeField] List<Bonus> medicBonuses;
    [SerializeField] List<Bonus> obstaclesBonuses;
    [SerializeField] List<Bonus> policeBonuses;
    [SerializeField] List<Bonus> productionBonuses;
    [SerializeField] List<Bonus> truckBonuses;

    private EmergencyCrewPlayerProfile profile;

    private const string BOAT = "BoatUpgrade";
    private const string BUILDING = "BuildingUpgrade";
    private const string DOG = "DogUpgrade";
    private const string EMERGENCY = "EmergencyUpgrade";
    private const string FIREMAN = "FiremanUpgrade";
    private const string HELI = "HeliUpgrade";
    private const string MEDIC = "MedicUpgrade";
    private const string OBSTACLES = "ObstaclesUpgrade";
    private const string POLICE = "PoliceUpgrade";
    private const string PRODUCTION = "ProductionUpgrade";
    private const string TRUCK = "TruckUpgrade";

    private void OnEnable()
    {
        // The profile is read on each enable, so re-enabling applies the bonuses again from the
        // current levels.
        profile = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>();

        // The stored float is truncated to int before subtracting, so 2.9 becomes level 2 and
        // index 1. Level 0 gives -1, and nothing is activated.
        ActivateBonus(boatBonuses, (int)profile.GetPersistentResourceCount(BOAT) - 1);
        ActivateBonus(buildingBonuses, (int)profile.GetPersistentResourceCount(BUILDING) - 1);
        // Only the dog upgrade passes doubleBonus, so it activates two entries per level.
        ActivateBonus(dogBonuses, (int)profile.GetPersistentResourceCount(DOG) - 1, true);
        ActivateBonus(emergencyBonuses, (int)profile.GetPersistentResourceCount(EMERGENCY) - 1);
        ActivateBonus(firemanBonuses, (int)profile.GetPersistentResourceCount(FIREMAN) - 1);
        ActivateBonus(heliBonuses, (int)profile.GetPersistentResourceCount(HELI) - 1);
        ActivateBonus(medicBonuses, (int)profile.GetPersistentResourceCount(MEDIC) - 1);
        ActivateBonus(obstaclesBonuses, (int)profile.GetPersistentResourceCount(OBSTACLES) - 1);
        ActivateBonus(policeBonuses, (int)profile.GetPersistentResourceCount(POLICE) - 1);
        ActivateBonus(productionBonuses, (int)profile.GetPersistentResourceCount(PRODUCTION) - 1);
        ActivateBonus(truckBonuses, (int)profile.GetPersistentResourceCount(TRUCK) - 1);
    }

    /// <summary>
    /// Only the single entry for the current level is activated, not the entries for lower levels.
    /// An index outside the list is skipped silently.
    /// </summary>
    private void ActivateBonus(List<Bonus> bonuses, int index, bool doubleBonus = false)
    {
        if (index >= 0 && index < bonuses.Count)
        {
            bonuses[index].Activate();
            Debug.Log(bonuses[index].name + " activated!");
        }
        // For doubleBonus, dog level 1 activates indices 0 and 2, and level 2 activates 1 and 3.
        // The index >= 2 check is the same as requiring the original index to be at least 0.
        index = index + 2;
        if (doubleBonus && index >= 2 && index < bonuses.Count)
        {
            bonuses[index].Activate();
            Debug.Log(bonuses[index].name + " activated!");
        }
    }
}
