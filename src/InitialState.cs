/*
 * After one second of real time, sets the level object's start state by whether the tutorial is on
 * (PreInitial if on, Initial if off, by default) and shows EmptyCollider only when it is on. It
 * then listens for tutorial changes: a change while the object still sits in the tutorial start
 * state moves it to the other start state and hides EmptyCollider.
 */
using System.Collections;
using Belmera.Common.Events;
using Belmera.Game.LevelObject;
using Belmera.Utils.Singleton;
using UnityEngine;

public class InitialState : MonoBehaviour
{
    [SerializeField]
    private GameObject EmptyCollider;

    [StatesListSelector]
    [SerializeField]
    private string tutorialOnStartState = "PreInitial";
    
    [StatesListSelector]
    [SerializeField]
    private string tutorialOffStartState = "Initial";

    private LevelObject levelObject;

    private IEnumerator Start()
    {
        yield return new WaitForSecondsRealtime(1);
        levelObject = GetComponent<LevelObject>();
        levelObject.CurrentStateName = SceneSingleton<Level.Tutorial.TutorialUI>.Instance.IsOn
            ? tutorialOnStartState
            : tutorialOffStartState;
        EmptyCollider.SetActive(SceneSingleton<Level.Tutorial.TutorialUI>.Instance.IsOn);
        SceneSingleton<EventManager>.Instance.AddEventListener<TutorialChangeEvent>(OnTutorialChange);
    }

    private void OnTutorialChange(TutorialChangeEvent tutorialChangeEvent)
    {
        // Once the object has left this state, tutorial changes do nothing.
        if (levelObject.CurrentStateName == tutorialOnStartState)
        {
            levelObject.CurrentStateName = tutorialOffStartState;
            EmptyCollider.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        SceneSingleton<EventManager>.Instance?.RemoveEventListener<TutorialChangeEvent>(OnTutorialChange);
    }
}
