/*
 * Static helpers that read, test, save and convert resource counts, routing each by
 * Resource.Persistent. Persistent counts are kept by name in the active
 * EmergencyCrewPlayerProfile, and the others in the current Level singleton. Convert reads both
 * sides, checks the first, saves both through SaveResource, then dispatches a ResourceValueEvent
 * CHANGE.
 */
using System.Linq;
using Profile;
using Belmera.Common.Events;
using Belmera.Common.Profiles;
using Belmera.Game.Level;
using Belmera.Game.Resources;
using Belmera.Utils.Singleton;
using UnityEngine;

public class ResourceMarket : MonoBehaviour
{
    public static bool HaveResource(Resource resource, int value = 1)
    {
        int resourceValue = 0;
        if (resource.Persistent)
        {
            resourceValue = GetPersistentResource(resource);
        }
        else
        {
            resourceValue = GetResourceInGame(resource);
        }

        // With the default value of 1 this asks whether at least one unit exists.
        return resourceValue >= value;
    }
    
    public static bool HavePersistentResource(string resourceName, int value = 1)
    {
        return GetPersistentResource(resourceName) >= value;
    }

    public static int GetPersistentResource(Resource resource)
    {
        return GetPersistentResource(resource.name);
    }

    public static int GetResource(Resource resource)
    {
        int resourceValue = 0;
        if (resource.Persistent)
        {
            resourceValue = GetPersistentResource(resource);
        }
        else
        {
            resourceValue = GetResourceInGame(resource);
        }

        return resourceValue;
    }

    public static int GetPersistentResource(string resourceName)
    {
        return (int) SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().GetPersistentResourceCount(resourceName);
    }
    
    public static int GetResourceInGame(Resource resource)
    {
        // Without a Level instance, level resources read as 0.
        if (SceneSingleton<Belmera.Game.Level.Level>.Instance == null)
        {
            return 0;
        }
        return (int)SceneSingleton<Belmera.Game.Level.Level>.Instance.GetResourceCount(resource);
    }
    
    public static Resource GetResourceInGame(string resourceName)
    {
        if (SceneSingleton<Belmera.Game.Level.Level>.Instance == null)
        {
            return null;
        }
        // First throws InvalidOperationException when no level resource has this name.
        return SceneSingleton<Belmera.Game.Level.Level>.Instance.OnLevelResources.First(x => x.Resource.name == resourceName).Resource;
    }

    public static void SavePersistentResource(string resourceName, int value)
    {
        SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>()
            .SavePersistentResourceCount(resourceName, value);
    }

    public static void SaveResource(Resource resource, int value)
    {
        if (resource.Persistent)
        {
            SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>()
                .SavePersistentResourceCount(resource.name, value);
        }
        else
        {
            // Here value goes to ModifyResourceCount rather than being a new total, and Convert
            // passes a change.
            SceneSingleton<Belmera.Game.Level.Level>.Instance.ModifyResourceCount(resource, value);
        }
    }

    public static bool Convert(Resource resourceA, int aValue, Resource resourceB, int bValue)
    {
        int aResource = 0;
        int bResource = 0;
        if (resourceA.Persistent)
        {
            aResource = GetPersistentResource(resourceA);
        }
        else
        {
            aResource = GetResourceInGame(resourceA);
        }
        if (resourceB.Persistent)
        {
            bResource = GetPersistentResource(resourceB);
        }
        else
        {
            bResource = GetResourceInGame(resourceB);
        }

        // Only resource A is checked; on failure nothing is saved and no event is sent.
        if (aResource < aValue)
        {
            return false;
        }

        // Example: A is persistent with 7, aValue is 5, B is a level resource and bValue is 1; A
        // is saved as 2 and B's count is modified by 1.
        aResource -= aValue;
        bResource += bValue;

        // A level resource is saved as a change of its count.
        SaveResource(resourceA, resourceA.Persistent ? aResource : -aValue);
        SaveResource(resourceB, resourceB.Persistent ? bResource : bValue);

        // The event carries a freshly constructed ResourceValue rather than the converted amounts.
        SceneSingleton<EventManager>.Instance.DispatchEvent(new ResourceValueEvent(ResourceValueEventType.CHANGE, new ResourceValue()));
        return true;
    }
}
