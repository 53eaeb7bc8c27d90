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
}
