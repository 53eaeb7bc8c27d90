/*
 * Base class that forwards state changes of the LevelObject on this same object to TriggeredEvent,
 * which subclasses override; events for other objects or subtypes are dropped.
 */
using Belmera.Utils.Singleton;
using UnityEngine;

public class TriggeredLevelObject : MonoBehaviour
{
    protected Belmera.Game.LevelObject.LevelObject levelObject;

    /// <summary>
    /// Subclasses that override Start or OnDestroy need to call the base, so the listener is added
    /// and later removed.
    /// </summary>
    protected virtual void Start()
    {
        levelObject = GetComponent<Belmera.Game.LevelObject.LevelObject>();
        SceneSingleton<Belmera.Common.Events.EventManager>.Instance.AddEventListener<Belmera.Game.LevelObject.LevelObjectEvent>(OnLevelObjectEvent);
    }

    protected virtual void OnLevelObjectEvent(Belmera.Game.LevelObject.LevelObjectEvent obj)
    {
        if (obj.Target == levelObject && obj.EventSubtype == Belmera.Game.LevelObject.LevelObjectEventType.StateChanged)
        {
            TriggeredEvent(obj);
        }
    }

    protected virtual void TriggeredEvent(Belmera.Game.LevelObject.LevelObjectEvent obj)
    {
    }

    protected virtual void OnDestroy()
    {
        SceneSingleton<Belmera.Common.Events.EventManager>.Instance?.RemoveEventListener<Belmera.Game.LevelObject.LevelObjectEvent>(OnLevelObjectEvent);
    }
}
