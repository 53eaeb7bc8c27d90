/*
 * Context menu event with a subtype and a GameObject target, both set by the constructor.
 */
using Belmera.Common.Events;
using UnityEngine;

namespace Level.ContextMenu
{
    public class ContextMenuEvent : BaseEvent<ContextMenuEventType, GameObject>
    {
        public ContextMenuEvent(ContextMenuEventType subtype, GameObject target)
        {
            Target = target;
            EventSubtype = subtype;
        }
    }
}
