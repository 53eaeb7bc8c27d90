/*
 * Subtypes for bonus button events: activated, ready and deactivated.
 */
using Belmera.Common.Events;

namespace Level.Bonuses
{
    public enum BonusButtonEventType
    {
        BonusActivated,
        BonusReady,
        BonusDeactivated
    }
}
