/*
 * Event carrying a BonusButtonEventType subtype and the Bonus it concerns, dispatched by
 * BonusButton when a bonus activates, becomes ready or ends.
 */
using Level.Dialogs;
using Belmera.Common.Events;
using Belmera.Common.Triggers;
using Belmera.Game.Bonuses;

namespace Level.Bonuses
{
    public class BonusButtonEvent : BaseEvent<BonusButtonEventType, Bonus>
    {
        public BonusButtonEvent(BonusButtonEventType eventType, Bonus target)
        {
            EventSubtype = eventType;
            Target = target;
        }
    }
}
