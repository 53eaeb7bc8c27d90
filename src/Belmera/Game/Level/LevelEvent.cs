using Belmera.Common.Events;

namespace Belmera.Game.Level
{
    // LevelReady: the level starts to be played; FINISH, Success, Done: it is won, in this order.
    public enum LevelEventType
    {
        LevelReady,
        FINISH,
        Success,
        Done
    }

    public class LevelEvent : BaseEvent<LevelEventType, Level>
    {
        public LevelEvent(LevelEventType subtype, Level target)
        {
            EventSubtype = subtype;
            Target = target;
        }
    }
}
