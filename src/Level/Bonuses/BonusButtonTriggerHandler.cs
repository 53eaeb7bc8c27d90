/*
 * Handler for bonus button triggers that passes the needed count, event type and owning trigger
 * straight to the generic base handler.
 */
using Belmera.Common.Triggers;
using Belmera.Game.Bonuses;

namespace Level.Bonuses
{
    public class BonusButtonTriggerHandler : TriggerHandler<BonusButtonEvent, BonusButtonEventType, Bonus>
    {
        public BonusButtonTriggerHandler(int neededCount, BonusButtonEventType eventType,
            Trigger<BonusButtonEvent, BonusButtonEventType, Bonus> trigger) :
            base(neededCount, eventType, trigger)
        {
        }
    }
}
