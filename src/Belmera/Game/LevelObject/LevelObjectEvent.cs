using Belmera.Common.Events;

namespace Belmera.Game.LevelObject
{
    // StateChanged, STATE_CHANGED, StateEvent and HasNewProblem are one event, raised whenever a
    // state is set; WORKED and TaskFinished are both raised when work on the object ends.
    public enum LevelObjectEventType
    {
        StateChanged,
        STATE_CHANGED = StateChanged,
        StateEvent = StateChanged,
        HasNewProblem = StateChanged,
        WORKED,
        TaskFinished,
        LevelObjectInited,
        SelectionEvent,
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
