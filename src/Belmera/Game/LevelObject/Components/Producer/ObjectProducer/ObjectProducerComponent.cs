/*
 * Ties production to the owning level object's state. On each StateChanged of that object it ends
 * any running production, looks up a ProducerState by the new state name and, if one exists, runs
 * Produce. Produce fills Progress while the level runs. At 1 it instantiates one prefab at the
 * object's position, and events report each stage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belmera.Common.Events;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Producer.ObjectProducer
{
    // Produces one instance of its prefab each time its object enters a producing state.
    public class ObjectProducerComponent : MonoBehaviour
    {
        [SerializeField] private GameObject _prefab;
        [SerializeField] private List<ProducerState> _states = new List<ProducerState>();

        /// <summary>
        /// Non-null only while Produce runs; a state change stops it, and Produce clears it when
        /// done.
        /// </summary>
        private Coroutine _production;

        public float Progress { get; private set; }

        public ProducerState ComponentState { get; private set; }

        public LevelObject LevelObject => GetComponent<LevelObject>();

        private void OnEnable()
        {
            SceneSingleton<EventManager>.Instance.AddEventListener<LevelObjectEvent>(OnLevelObjectEvent);
        }

        private void OnDisable()
        {
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelObjectEvent>(OnLevelObjectEvent);
        }

        private void OnLevelObjectEvent(LevelObjectEvent levelObjectEvent)
        {
            // Every producer hears all level object events, so each one keeps only its own
            // object's state changes.
            if (levelObjectEvent.Target != LevelObject || levelObjectEvent.EventSubtype != LevelObjectEventType.StateChanged)
            {
                return;
            }
            // An interrupted production makes nothing but still dispatches Finished, as a
            // completed one does.
            if (_production != null)
            {
                StopCoroutine(_production);
                _production = null;
                Dispatch(ObjectProducerEventType.Finished);
            }
            // Takes the first entry whose name matches; it is null in states without production,
            // which leaves the producer idle.
            ComponentState = _states.Find(state => state.State == levelObjectEvent.Target.CurrentStateName);
            if (ComponentState != null)
            {
                _production = StartCoroutine(Produce(ComponentState));
            }
        }

        private IEnumerator Produce(ProducerState state)
        {
            Progress = 0f;
            Dispatch(ObjectProducerEventType.StateChanged);
            while (Progress < 1f)
            {
                yield return null;
                if (SceneSingleton<Level.Level>.Instance.IsRunning)
                {
                    // With Time 2 and deltaTime 0.5, Progress rises 0.25 per running frame and
                    // reaches 1 after 4 frames. A Time of 0 or less finishes on the first running
                    // frame.
                    Progress = state.Time > 0f ? Mathf.Min(1f, Progress + Time.deltaTime / state.Time) : 1f;
                    Dispatch(ObjectProducerEventType.ProgressChanged);
                }
            }
            // Cleared first, so a state change caused by these events does not dispatch Finished
            // for this run a second time.
            _production = null;
            Instantiate(_prefab, transform.position, Quaternion.identity);
            Dispatch(ObjectProducerEventType.AmountUpdated);
            Dispatch(ObjectProducerEventType.Finished);
        }

        private void Dispatch(ObjectProducerEventType type)
        {
            SceneSingleton<EventManager>.Instance.DispatchEvent(new ObjectProducerEvent(type, this));
        }

        // A state of the object in which it produces, and the time one instance takes.
        [Serializable]
        public class ProducerState
        {
            [SerializeField] private string _state;
            [SerializeField] private float _time;

            public string State => _state;

            public float Time => _time;
        }
    }
}
