/*
 * HandlerTriggered is an alias with the same value as Triggered.
 */
namespace Belmera.Common.Triggers
{
    public enum TriggerHandlerEventType
    {
        Triggered,
        HandlerTriggered = Triggered
    }
}
