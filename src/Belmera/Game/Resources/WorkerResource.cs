namespace Belmera.Game.Resources
{
    // A kind of worker: as a task cost it takes a free worker of that kind.
    public class WorkerResource : Resource
    {
    }
}
