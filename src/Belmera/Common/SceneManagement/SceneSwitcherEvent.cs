/*
 * Carries one stage of a scene switch, with the switcher as target and the load progress from 0 at
 * start to 1 at completion.
 */
using Belmera.Common.Events;

namespace Belmera.Common.SceneManagement
{
    public class SceneSwitcherEvent : BaseEvent<SceneSwitcherEventType, SceneSwitcher>
    {
        public SceneSwitcherEvent(SceneSwitcherEventType subtype, SceneSwitcher target, float progress)
        {
            EventSubtype = subtype;
            Target = target;
            Progress = progress;
        }

        // 0..1
        public float Progress { get; }
    }
}
