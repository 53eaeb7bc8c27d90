/*
 * Dispatched by Bonus right after it joins the level's active bonuses and right after it leaves
 * them.
 */
using Belmera.Common.Events;

namespace Belmera.Game.Bonuses
{
    public enum BonusEventType
    {
        Activated,
        Deactivated
    }

    public class BonusEvent : BaseEvent<BonusEventType, Bonus>
    {
        public BonusEvent(BonusEventType subtype, Bonus target)
        {
            EventSubtype = subtype;
            Target = target;
        }
    }
}
