/*
 * Defines the kinds of event a WorkComponent reports, the idle, working and completed work phases,
 * and the event object that pairs an event kind with the WorkComponent it concerns.
 */
using Belmera.Common.Events;

namespace Belmera.Game.LevelObject.Components.Work
{
    // StateChanged: work began or progressed; Completed: work done; Canceled: work stopped.
    public enum WorkComponentEventType
    {
        StateChanged,
        Completed,
        Canceled
    }

    public enum WorkStateType
    {
        Idle,
        Working,
        Completed
    }

    public class WorkComponentEvent : BaseEvent<WorkComponentEventType, WorkComponent>
    {
        public WorkComponentEvent(WorkComponentEventType subtype, WorkComponent target)
        {
            EventSubtype = subtype;
            Target = target;
        }
    }
}
