/*
 * Trigger asset for blocked-path events whose condition check accepts every BlockedPathEvent it
 * receives, whatever that event's target.
 */
using Belmera.Common.Triggers;
using UnityEngine;

namespace Level.ContextMenu
{
    [CreateAssetMenu(menuName = "Emergency Crew/Triggers/BlockedPath", fileName = "BlockedPathTrigger")]
    public class BlockedPathTrigger : Trigger<BlockedPathEvent, BlockedPathEventType, GameObject>
    {
        public override bool EventFitsConditions(BlockedPathEvent triggerEvent,
            TriggerHandler<BlockedPathEvent, BlockedPathEventType, GameObject> triggerHandler)
        {
            return true;
        }
    }
}
