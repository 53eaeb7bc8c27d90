/*
 * Event whose only data is its LevelUnlockEventType subtype; listeners use it to re-check unlock
 * state.
 */
using Belmera.Common.Events;

namespace Map
{
    public class LevelUnlockEvent : BaseEvent<LevelUnlockEventType, string>
    {
        public LevelUnlockEvent(LevelUnlockEventType levelUnlockEventType)
        {
            EventSubtype = levelUnlockEventType;
        }
    }
}
