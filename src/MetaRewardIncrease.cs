/*
 * When a level finishes, announces the saved MetaShip and MetaTruck upgrade levels as MetaEvents
 * that target this object. It listens only while enabled.
 */
using UnityEngine;
using Belmera.Utils.Singleton;
using Belmera.Common.Events;
using Belmera.Game.Level;

public class MetaRewardIncrease : MonoBehaviour
{
    private void OnEnable()
    {
        SceneSingleton<EventManager>.Instance.AddEventListener<LevelEvent>(OnLevelEvent);
    }

    private void OnDisable()
    {
        SceneSingleton<EventManager>.Instance.RemoveEventListener<LevelEvent>(OnLevelEvent);
    }

    private void OnLevelEvent(LevelEvent e)
    {
        if (e.EventSubtype != LevelEventType.FINISH)
            return;
        // Ship and truck are handled separately, so one finish can send zero, one or two events,
        // ship first. A level of 0 or anything outside 1 to 3 sends nothing for that line.
        int ship = ResourceMarket.GetPersistentResource("MetaShip");
        switch (ship)
        {
            case 1:
                // Each level maps to its own subtype, so listeners can tell the levels apart by
                // EventSubtype alone.
                SceneSingleton<EventManager>.Instance.DispatchEvent(new MetaEvent(MetaEventType.META_SHIP_1, gameObject));
                break;
            case 2:
                SceneSingleton<EventManager>.Instance.DispatchEvent(new MetaEvent(MetaEventType.META_SHIP_2, gameObject));
                break;
            case 3:
                SceneSingleton<EventManager>.Instance.DispatchEvent(new MetaEvent(MetaEventType.META_SHIP_3, gameObject));
                break;
        }
                    
        int truck = ResourceMarket.GetPersistentResource("MetaTruck");
        switch (truck)
        {
            case 1:
                SceneSingleton<EventManager>.Instance.DispatchEvent(new MetaEvent(MetaEventType.META_TRUCK_1, gameObject));
                break;
            case 2:
                SceneSingleton<EventManager>.Instance.DispatchEvent(new MetaEvent(MetaEventType.META_TRUCK_2, gameObject));
                break;
            case 3:
                SceneSingleton<EventManager>.Instance.DispatchEvent(new MetaEvent(MetaEventType.META_TRUCK_3, gameObject));
                break;
        }
    }
}
