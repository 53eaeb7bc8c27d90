/*
 * Blocked-path event whose constructor sets only the subtype and leaves the target unset.
 */
using Belmera.Common.Events;
using UnityEngine;

namespace Level.ContextMenu
{
    public class BlockedPathEvent : BaseEvent<BlockedPathEventType, GameObject>
    {
        public BlockedPathEvent(BlockedPathEventType subtype)
        {
            EventSubtype = subtype;
        }
    }
}
