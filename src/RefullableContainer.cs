/*
 * Resets the sibling LevelObject to its initial state when the configured bonus is activated, but
 * only if the object is currently in one of the replenish states. When the reset happens, it also
 * plays the particle effect. It listens to bonus events from Start until it is destroyed.
 */
using System.Collections.Generic;
using Belmera.Common.Events;
using Belmera.Game.Bonuses;
using Belmera.Game.LevelObject;
using Belmera.Utils.Singleton;
using UnityEngine;

public class RefullableContainer : MonoBehaviour
{
    [Header("Дефолтное состояние контейнера")]
    [StatesListSelector]
    [SerializeField] 
    private string initialState = "Initial";

    [Header("Бонус, который возобновляет контейнеры")]
    [SerializeField]
    private Bonus bonus;

    [Header("Состояния контейнера, в которых восполняются ресурсы")]
    [StatesListSelector]
    [SerializeField] 
    private List<string> replenishStates;

    [SerializeField]
    private GameObject particleSystem;

    private void Start()
    {
        SceneSingleton<EventManager>.Instance.AddEventListener<BonusEvent>(OnBonusActivate);
    }

    private void OnBonusActivate(BonusEvent obj)
    {
        if (obj.Target != bonus || obj.EventSubtype != BonusEventType.Activated)
        {
            return;
        }
        RefreshContainer();
    }

    private void RefreshContainer()
    {
        foreach (var state in replenishStates)
        {
            // After a match the state is already initialState, so later list entries match only if
            // they equal it, which would activate and play the particles again.
            if (GetComponent<LevelObject>().CurrentStateName != state)
            {
                continue;
            }
            
            GetComponent<LevelObject>().CurrentStateName = initialState;

            particleSystem.SetActive(true);
            particleSystem.GetComponent<ParticleSystem>()?.Play();
        }
    }

    private void OnDestroy()
    {
        // Tolerates the event manager being absent when this object is destroyed.
        SceneSingleton<EventManager>.Instance?.RemoveEventListener<BonusEvent>(OnBonusActivate);
    }
}
