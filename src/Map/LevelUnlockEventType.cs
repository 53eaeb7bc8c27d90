/*
 * Subtype enum for level unlock events, with one Unlocked value.
 */
using Belmera.Common.Events;

namespace Map
{
    public enum LevelUnlockEventType
    {
        Unlocked
    }
}
