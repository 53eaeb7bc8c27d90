/*
 * Base for events carrying a subtype and target that subclasses set.
 */
namespace Belmera.Common.Events
{
    public abstract class BaseEvent<TSubtype, TTarget>
    {
        public TSubtype EventSubtype { get; protected set; }

        public TTarget Target { get; protected set; }
    }
}
