/*
 * Plays a resource's configured sound whenever its level count rises. Start snapshots the count of
 * every resource in soundList. Each Changed event compares the new count with that snapshot, and
 * on a rise it plays the sound and stores the new count.
 */
using System.Collections.Generic;
using Belmera.Common.Audio;
using Belmera.Common.Events;
using Belmera.Game.Level;
using Belmera.Game.Resources;
using Belmera.Utils.Singleton;
using UnityEngine;

public class ResourcesSoundPlayer : MonoBehaviour
{
    [SerializeField]
    private List<ResourceSound> soundList;
    Dictionary<Resource, float> resourceCount;
    Dictionary<Resource, AudioData> sounds;
    
	void Start ()
    {
        resourceCount = new Dictionary<Resource, float>();
	    sounds = new Dictionary<Resource, AudioData>();
	    foreach (var rs in soundList)
	    {
	        // Each resource may appear only once in soundList, since Dictionary.Add throws on a
	        // repeated key.
	        resourceCount.Add(rs.resource, SceneSingleton<Belmera.Game.Level.Level>.Instance.GetResourceCount(rs.resource));
	        sounds.Add(rs.resource,rs.sound);
	    }
        SceneSingleton<EventManager>.Instance.AddEventListener<ResourceValueEvent>(OnResources);
	}

    private void OnEnable()
    {
        // OnEnable runs before Start on first activation; the null check leaves that first
        // subscription to Start.
        if (sounds != null)
            SceneSingleton<EventManager>.Instance.AddEventListener<ResourceValueEvent>(OnResources);
    }

    private void OnDisable()
    {
        SceneSingleton<EventManager>.Instance?.RemoveEventListener<ResourceValueEvent>(OnResources);
    }

    private void OnResources(ResourceValueEvent obj)
    {
        if (obj.EventSubtype==ResourceValueEventType.Changed)
        {
            Resource resource = obj.Target.Resource;
            float resourceCountCurrent = SceneSingleton<Belmera.Game.Level.Level>.Instance.GetResourceCount(resource);
            if (resourceCount.ContainsKey(resource))
            {
                // Drops are not stored: with 5 stored, a fall to 3 then a rise to 4 plays nothing,
                // while a later rise to 6 plays.
                if (resourceCount[resource] < resourceCountCurrent)
                {
                    SceneSingleton<AudioManager>.Instance.PlaySound(null, sounds[resource]);
                    resourceCount[resource] = resourceCountCurrent;
                }
            }
        }
        
    }
}

[System.Serializable]
public class ResourceSound
{
    public Resource resource;
    public AudioData sound;
}
