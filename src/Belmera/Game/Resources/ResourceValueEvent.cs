using Belmera.Common.Events;

namespace Belmera.Game.Resources
{
    // Changed: a level count changed (Target is the level's value); CHANGE: resources were converted.
    public enum ResourceValueEventType
    {
        CHANGE,
        Changed
    }

    public class ResourceValueEvent : BaseEvent<ResourceValueEventType, ResourceValue>
    {
        public ResourceValueEvent(ResourceValueEventType subtype, ResourceValue target)
        {
            EventSubtype = subtype;
            Target = target;
        }
    }
}
