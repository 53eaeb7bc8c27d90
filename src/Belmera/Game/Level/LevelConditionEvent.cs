/*
 * Dispatched by LevelCondition when its count may have changed, including once at start for a
 * condition without a trigger.
 */
using Belmera.Common.Events;

namespace Belmera.Game.Level
{
    public enum LevelConditionEventType
    {
        CountChange
    }

    public class LevelConditionEvent : BaseEvent<LevelConditionEventType, LevelCondition>
    {
        public LevelConditionEvent(LevelConditionEventType subtype, LevelCondition target)
        {
            EventSubtype = subtype;
            Target = target;
        }
    }
}
