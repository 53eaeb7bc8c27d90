/*
 * A trigger whose handler listens for resource value events and raises Triggered when the level's
 * count of the chosen resource rises to the threshold. The handler remembers whether the threshold
 * was met, so it fires once per crossing, and again only after the count drops below and comes
 * back. Start adds the listener and Stop removes it.
 */
using Belmera.Common.Events;
using Belmera.Common.Triggers;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.Resources
{
    // Fires each time the level's count of Resource comes up to ResourceCount.
    public class ResourceValueTrigger : BaseTrigger
    {
        [SerializeField] private Resource _resource;
        [SerializeField] private float _resourceCount;

        public Resource Resource => _resource;

        public float ResourceCount => _resourceCount;

        public override ITriggerHandler GetHandler()
        {
            return new Handler(this);
        }

        private class Handler : ITriggerHandler
        {
            private readonly ResourceValueTrigger _trigger;
            private bool _reached;

            public Handler(ResourceValueTrigger trigger)
            {
                _trigger = trigger;
            }

            public void Start()
            {
                // Reset on each start, so a restarted handler fires at the next event if the count
                // is already met.
                _reached = false;
                SceneSingleton<EventManager>.Instance.AddEventListener<ResourceValueEvent>(OnResourceValueEvent);
            }

            public void Stop()
            {
                SceneSingleton<EventManager>.Instance?.RemoveEventListener<ResourceValueEvent>(OnResourceValueEvent);
            }

            private void OnResourceValueEvent(ResourceValueEvent resourceValueEvent)
            {
                // Events about other resources are ignored; the count itself comes from the Level,
                // not from the event's value.
                if (resourceValueEvent.Target.Resource != _trigger._resource)
                {
                    return;
                }
                bool reached = SceneSingleton<Level.Level>.Instance.GetResourceCount(_trigger._resource) >= _trigger._resourceCount;
                if (reached && !_reached)
                {
                    SceneSingleton<EventManager>.Instance.DispatchEvent(new TriggerHandlerEvent(TriggerHandlerEventType.Triggered, this));
                }
                _reached = reached;
            }
        }
    }
}
