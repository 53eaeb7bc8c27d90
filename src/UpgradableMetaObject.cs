/*
 * Shows one upgrade tier of a meta object and lets the player buy the next tier. On Start it
 * checks whether the unlocking level is complete. If it is, it turns on the child object for the
 * saved tier; if not, it hides itself. Upgrade spends the persistent money resource and stores the
 * new tier in the profile.
 */
using Profile;
using Belmera.Common.Profiles;
using Belmera.Game.Resources;
using Belmera.Utils.Singleton;
using System.Collections.Generic;
using UnityEngine;

public class UpgradableMetaObject : MonoBehaviour
{
    [SerializeField]
    private int unlock;
    [SerializeField]
    private Resource resource;
    [SerializeField]
    private List<GameObject> gameObjects;
    [SerializeField]
    private List<int> prices;
    [SerializeField]
    private Resource moneyResource;

    private EmergencyCrewPlayerProfile profile;

    private int money;

    private bool isUnlocked;

    #region Unity lifecycle

    private void Start()
    {
        profile = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>();

        isUnlocked = unlock == 0 || profile.GetLevelResult("Level " + unlock).Complete;

        if (isUnlocked)
        {
            gameObject.SetActive(true);
            UpdateState();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    #endregion

    #region Public API

    public void Upgrade()
    {
        if (!isUnlocked)
        {
            Debug.LogError("Locked");
            return;
        }

        var level = (int)profile.GetPersistentResourceCount(resource.name);
        var money = (int)profile.GetPersistentResourceCount(moneyResource.name);
        // Example: tier 0, money 150, prices[0] 100 gives 50 money left and tier 1, with
        // gameObjects[1] the only one active.
        if (level < 2 && money >= prices[level])
        {
            profile.SavePersistentResourceCount(moneyResource.name, money - prices[level]);

            foreach (var g in gameObjects)
            {
                g.SetActive(false);
            }

            level++;
            profile.SavePersistentResourceCount(resource.name, level);
            // The new tier is saved before its object is shown, so the next UpdateState picks the
            // same index.
            gameObjects[level].SetActive(true);


            Debug.LogError(gameObject.name + " upgraded!");
            Debug.LogError(string.Format("U have {0} money", (int)profile.GetPersistentResourceCount(moneyResource.name)));
        }
        else if (level >= 2)
        {
            Debug.LogError("Its max level");
        }
        else if (money < prices[level])
        {
            Debug.LogError("U haven't money");
        }
    }

    #endregion

    #region Private API

    private void UpdateState()
    {
        // A missing resource count reads as whatever the profile returns, cast to int, and is used
        // directly as a list index.
        var level = (int)profile.GetPersistentResourceCount(resource.name);
        foreach (var g in gameObjects)
        {
            g.SetActive(false);
        }
        gameObjects[level].SetActive(true);
    }

    #endregion
}
