/*
 * Trigger asset for context menu events that accepts every event it is asked about, since
 * EventFitsConditions returns true without reading the event or handler.
 */
using Belmera.Common.Triggers;
using UnityEngine;

namespace Level.ContextMenu
{
    [CreateAssetMenu(menuName = "Emergency Crew/Triggers/ContextMenu", fileName = "ContextMenuTrigger")]
    public class ContextMenuTrigger : Trigger<ContextMenuEvent, ContextMenuEventType, GameObject>
    {
        public override bool EventFitsConditions(ContextMenuEvent triggerEvent,
            TriggerHandler<ContextMenuEvent, ContextMenuEventType, GameObject> triggerHandler)
        {
            return true;
        }
    }
}
