/*
 * Event that carries a MetaEventType subtype and the GameObject that raised it; MetaRewardIncrease
 * dispatches it.
 */
using UnityEngine;
using Belmera.Common.Events;

public class MetaEvent : BaseEvent<MetaEventType, GameObject>
{
    public MetaEvent(MetaEventType subtype, GameObject target)
    {
        Target = target;
        EventSubtype = subtype;
    }
}
