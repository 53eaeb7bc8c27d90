/*
 * Trigger asset for MetaEvents that accepts every event, with no condition on subtype or target.
 */
using UnityEngine;
using Belmera.Common.Triggers;

[CreateAssetMenu(menuName = "Emergency Crew/Triggers/Meta", fileName = "MetaTrigger")]
public class MetaTrigger : Trigger<MetaEvent, MetaEventType, GameObject>
{
    public override bool EventFitsConditions(MetaEvent triggerEvent, TriggerHandler<MetaEvent, MetaEventType, GameObject> triggerHandler)
    {
        return true;
    }
}
