/*
 * Events of a runner: Started when a run begins, Arrived when its last point is reached, and
 * Delivered once Unload has added the backpack to the level.
 */
using Belmera.Common.Events;

namespace Belmera.Game.LevelObject.Components.Runner
{
    public enum RunnerComponentEventType
    {
        Started,
        /// <summary>
        /// Not dispatched for a run that a new Run call replaced.
        /// </summary>
        Arrived
    }

    public class RunnerComponentEvent : BaseEvent<RunnerComponentEventType, RunnerComponent>
    {
        public RunnerComponentEvent(RunnerComponentEventType subtype, RunnerComponent target)
        {
            EventSubtype = subtype;
            Target = target;
        }
    }

    public enum RunnerBackpackEventType
    {
        Delivered
    }

    public class RunnerBackpackEvent : BaseEvent<RunnerBackpackEventType, RunnerComponent>
    {
        public RunnerBackpackEvent(RunnerBackpackEventType subtype, RunnerComponent target)
        {
            EventSubtype = subtype;
            Target = target;
        }
    }
}
