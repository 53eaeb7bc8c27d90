/*
 * Stages of a scene switch, dispatched in the declared order.
 */
namespace Belmera.Common.SceneManagement
{
    public enum SceneSwitcherEventType
    {
        SceneSwitchStarted,
        AsyncProgress,
        AsyncComplete
    }
}
