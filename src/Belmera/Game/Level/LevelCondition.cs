/*
 * Tracks one goal of a level by counting how often its trigger's handler fires. StartListen gets a
 * fresh handler and listens for TriggerHandlerEvents. Each firing of its own handler adds one, and
 * on reaching NeededCount the condition stops listening. Every count change is announced as a
 * LevelConditionEvent, which Level uses to re-check its win conditions.
 */
using System;
using Belmera.Common.Events;
using Belmera.Common.Triggers;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.Level
{
    // Counts its trigger's firings while listening; complete at NeededCount.
    [Serializable]
    public class LevelCondition
    {
        [SerializeField] private BaseTrigger _trigger;
        [SerializeField] private int _neededCount = 1;

        /// <summary>
        /// Null while not listening; StopListen relies on this to skip a second removal.
        /// </summary>
        private ITriggerHandler _handler;

        public BaseTrigger Trigger => _trigger;

        public int NeededCount => _neededCount;

        public int CurrentCount { get; private set; }

        public bool IsComplete => CurrentCount >= NeededCount;

        // A condition without a trigger reports its count of 0 at once.
        public void StartListen()
        {
            // Drops any earlier handler and listener, so calling StartListen twice does not count
            // firings twice.
            StopListen();
            CurrentCount = 0;
            if (_trigger == null)
            {
                SceneSingleton<EventManager>.Instance.DispatchEvent(new LevelConditionEvent(LevelConditionEventType.CountChange, this));
                return;
            }
            _handler = _trigger.GetHandler();
            SceneSingleton<EventManager>.Instance.AddEventListener<TriggerHandlerEvent>(OnTriggerHandlerEvent);
            _handler.Start();
        }

        public void StopListen()
        {
            if (_handler == null)
            {
                return;
            }
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<TriggerHandlerEvent>(OnTriggerHandlerEvent);
            _handler.Stop();
            _handler = null;
        }

        // The handler counts on after firing, so each firing adds one.
        private void OnTriggerHandlerEvent(TriggerHandlerEvent triggerHandlerEvent)
        {
            // Every listening condition hears every TriggerHandlerEvent, so only its own handler's
            // firings count. A trigger needing 3 events under a condition needing 2 completes
            // after 6 matching events.
            if (triggerHandlerEvent.Target != _handler)
            {
                return;
            }
            CurrentCount++;
            if (IsComplete)
            {
                StopListen();
            }
            // Dispatched after StopListen, so listeners already see IsComplete as true.
            SceneSingleton<EventManager>.Instance.DispatchEvent(new LevelConditionEvent(LevelConditionEventType.CountChange, this));
        }
    }

    [Serializable]
    public class CancelableLevelCondition : LevelCondition
    {
    }
}
