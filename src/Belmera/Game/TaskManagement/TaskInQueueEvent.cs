using Belmera.Common.Events;

namespace Belmera.Game.TaskManagement
{
    // Finish (COMPLETED_TASK, TaskComplete): the task is done; REMOVE (Deleted): it left the queue,
    // done or cancelled.
    public enum TaskManagerEventType
    {
        Added,
        Finish,
        COMPLETED_TASK = Finish,
        TaskComplete = Finish,
        REMOVE,
        Deleted = REMOVE
    }

    public class TaskInQueueEvent : BaseEvent<TaskManagerEventType, TaskInQueue>
    {
        public TaskInQueueEvent(TaskManagerEventType subtype, TaskInQueue target)
        {
            EventSubtype = subtype;
            Target = target;
        }
    }
}
