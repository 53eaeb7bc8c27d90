namespace Belmera.Game.TaskManagement
{
    // A task added to a level object. Initiator is the object whose work it is (its target).
    public class TaskInQueue
    {
        internal TaskInQueue(LevelObject.LevelObject target, Task task)
        {
            Target = target;
            Task = task;
            Initiator = target;
        }

        public LevelObject.LevelObject Target { get; }

        public Task Task { get; }

        public LevelObject.LevelObject Initiator { get; }
    }
}
