/*
 * Announces that a handler reached its count; the target is the handler itself, which listeners
 * compare by reference.
 */
using Belmera.Common.Events;

namespace Belmera.Common.Triggers
{
    public class TriggerHandlerEvent : BaseEvent<TriggerHandlerEventType, ITriggerHandler>
    {
        public TriggerHandlerEvent(TriggerHandlerEventType subtype, ITriggerHandler target)
        {
            EventSubtype = subtype;
            Target = target;
        }
    }
}
