/*
 * Mouse interactions reported as events; the target is typed as Component, so any component can be
 * named as the source.
 */
using Belmera.Common.Events;
using UnityEngine;

namespace Belmera.Game.Level
{
    public enum LevelMouseEventType
    {
        OnButtonLeftUp,
        MouseEnter,
        MouseExit
    }

    public class LevelMouseEvent : BaseEvent<LevelMouseEventType, Component>
    {
        public LevelMouseEvent(LevelMouseEventType subtype, Component target)
        {
            EventSubtype = subtype;
            Target = target;
        }
    }
}
