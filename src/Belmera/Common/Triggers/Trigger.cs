/*
 * Base class for trigger assets that count one event class, TEvent, with one subtype. GetHandler
 * passes the serialized count and subtype to a new TriggerHandler. That handler keeps the count
 * itself and asks EventFitsConditions about each event of that subtype.
 */
using Belmera.Common.Events;
using UnityEngine;

namespace Belmera.Common.Triggers
{
    // Fires when NeededCount events of EventType that fit the conditions have been dispatched.
    public abstract class Trigger<TEvent, TSubtype, TTarget> : BaseTrigger where TEvent : BaseEvent<TSubtype, TTarget>
    {
        [SerializeField] private int _neededCount = 1;
        [SerializeField] private TSubtype _eventType;

        protected int NeededCount => _neededCount;

        protected TSubtype EventType => _eventType;

        public override ITriggerHandler GetHandler()
        {
            return new TriggerHandler<TEvent, TSubtype, TTarget>(NeededCount, EventType, this);
        }

        public abstract bool EventFitsConditions(TEvent triggerEvent, TriggerHandler<TEvent, TSubtype, TTarget> triggerHandler);
    }
}
