/*
 * Level that enables cheats in the editor, unpauses, resets the concurrent glow count and
 * subscribes to trigger and level events. It is marked as started either when its configured start
 * trigger fires or, if there is none, one second later. When a LevelEvent of subtype Done arrives,
 * the star count is computed and passed to the static LevelCompletedHandler.
 */
using System;
using System.Collections;
using Belmera.Common.Events;
using Belmera.Common.Triggers;
using Belmera.Game.Level;
using UnityEngine;

namespace Level
{
    public class EmergencyCrewLevel : Belmera.Game.Level.Level
    {
        /// <summary>
        /// Static, so its subscribers outlive any level instance until they remove themselves; with
        /// no subscribers the invoke does nothing.
        /// </summary>
        public static Action<int> LevelCompletedHandler;
        
        private ITriggerHandler _startTrigger;
        private bool _canStart;

        public bool CanStart => _canStart;

        protected override void Init()
        {
            base.Init();

            if (Application.isEditor)
            {
                Belmera.Common.Cheats.Enabled = true;
            }

            Paused = false;
            AdvancedHighlight.ConcurrentGlows = 0;
            Belmera.Utils.Singleton.SceneSingleton<EventManager>.Instance.AddEventListener<TriggerHandlerEvent>(OnTriggerHandlerEvent);
            Belmera.Utils.Singleton.SceneSingleton<EventManager>.Instance.AddEventListener<LevelEvent>(OnLevelEvent);
            
            // The config must be an EmergencyCrewLevelConfig, or this cast throws
            // InvalidCastException.
            if (((EmergencyCrewLevelConfig)LevelConfig).LevelStartTrigger != null)
            {
                _startTrigger = ((EmergencyCrewLevelConfig) LevelConfig).LevelStartTrigger.GetHandler();
                // The trigger listener was added before the handler starts, so any trigger event
                // raised from here on is received.
                _startTrigger.Start();
            }
            else
            {
                StartCoroutine(StartLevel());
            }
        }

        private void OnLevelEvent(LevelEvent levelEvent)
        {
            if (levelEvent.EventSubtype != LevelEventType.Done)
            {
                return;
            }

            var stars = LevelResultCalculator.CalculateStarsCount();
            LevelCompletedHandler?.Invoke(stars);
        }

        private void OnTriggerHandlerEvent(TriggerHandlerEvent triggerHandlerEvent)
        {
            if (triggerHandlerEvent.EventSubtype != TriggerHandlerEventType.Triggered)
            {
                return;
            }

            // Only this level's own start trigger starts it; events from any other trigger handler
            // are ignored.
            if (triggerHandlerEvent.Target != _startTrigger)
            {
                return;
            }
            
            // _canStart and Started are always set together, both here and in StartLevel.
            _canStart = true;
            Started = true;
        }

        private IEnumerator StartLevel()
        {
            yield return new WaitForSeconds(1);
            _canStart = true;
            Started = true;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            
            Belmera.Utils.Singleton.SceneSingleton<EventManager>.Instance?.RemoveEventListener<TriggerHandlerEvent>(
                OnTriggerHandlerEvent);
            Belmera.Utils.Singleton.SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelEvent>(
                OnLevelEvent);
        }
    }
}
