using Belmera.Common.Events;

namespace Belmera.Game.LevelObject
{
    // StateChanged, STATE_CHANGED and StateEvent are one event; WORKED and TaskFinished are both
    // raised when work on the object ends.
    public enum LevelObjectEventType
    {
        StateChanged,
        STATE_CHANGED = StateChanged,
        StateEvent = StateChanged,
        WORKED,
        TaskFinished,
        LevelObjectInited,
        SelectionEvent,
        HasNewProblem,
        Removed
    }

    public class LevelObjectEvent : BaseEvent<LevelObjectEventType, LevelObject>
    {
        public LevelObjectEvent(LevelObjectEventType subtype, LevelObject target)
        {
            EventSubtype = subtype;
            Target = target;
        }
    }
}
