/*
 * Defines the tutorial's event types: each constructor stores its subtype and an int target in
 * BaseEvent's properties, TutorialEvent with Show or Hide and TutorialStealEvent with one of three
 * steal subtypes.
 */
using Belmera.Common.Events;

namespace Level.Tutorial
{
    public enum TutorialEventType
    {
        Show, Hide
    }
    
    public enum TutorialStealEventType {
        MARAUDER,
        ANIMAL,
        ARRESTED
    }

    public class TutorialEvent : BaseEvent<TutorialEventType, int>
    {
        public TutorialEvent(TutorialEventType subtype, int target)
        {
            Target = target;
            EventSubtype = subtype;
        }
    }

    public class TutorialStealEvent : BaseEvent<TutorialStealEventType, int>
    {
        public TutorialStealEvent(TutorialStealEventType subtype, int target)
        {
            Target = target;
            EventSubtype = subtype;
        }
    }
}
