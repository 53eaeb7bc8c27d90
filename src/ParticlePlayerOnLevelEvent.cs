/*
 * Plays the assigned particle system each time a LevelEvent of the chosen subtype is dispatched.
 * The listener is added on enable and removed on disable, so events that arrive while the
 * component is disabled are ignored.
 */
using Belmera.Common.Events;
using Belmera.Game.Level;
using Belmera.Utils.Singleton;
using UnityEngine;

public class ParticlePlayerOnLevelEvent : MonoBehaviour
{
    [SerializeField]
    private LevelEventType _event;
    [SerializeField]
    private ParticleSystem _fireworks;

    private void OnEnable()
    {
        SceneSingleton<EventManager>.Instance.AddEventListener<LevelEvent>(OnLevelEvent);
    }

    private void OnDisable()
    {
        SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelEvent>(OnLevelEvent);
    }

    private void OnLevelEvent(LevelEvent levelEvent)
    {
        if (levelEvent.EventSubtype == _event)
        {
            StartFireworks();
        }
    }

    private void StartFireworks()
    {
        _fireworks.Play();
    }
}
