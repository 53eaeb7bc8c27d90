/*
 * Stages of one production: StateChanged at its start, ProgressChanged on each running frame,
 * AmountUpdated after the instance is made, and Finished at the end or on interruption.
 */
using Belmera.Common.Events;

namespace Belmera.Game.LevelObject.Components.Producer.ObjectProducer
{
    public enum ObjectProducerEventType
    {
        StateChanged,
        ProgressChanged,
        AmountUpdated,
        Finished
    }

    public class ObjectProducerEvent : BaseEvent<ObjectProducerEventType, ObjectProducerComponent>
    {
        public ObjectProducerEvent(ObjectProducerEventType subtype, ObjectProducerComponent target)
        {
            EventSubtype = subtype;
            Target = target;
        }
    }
}
