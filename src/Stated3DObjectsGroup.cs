/*
 * Pushes the bound level object's current animator state name to every Stated3DObject on the same
 * GameObject. This happens at Start and again whenever that level object reports a new problem.
 */
using Belmera.Common.Events;
using Belmera.Game.LevelObject;
using Belmera.Utils.Singleton;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Stated3DObjectsGroup : MonoBehaviour
{
    private List<Stated3DObject> _statedObjects;
    private LevelObject _levelObject;

    private void Start()
    {
        SceneSingleton<EventManager>.Instance.AddEventListener<LevelObjectEvent>(TriggeredEvent);
        _statedObjects = GetComponents<Stated3DObject>().ToList();
        // SetLevelObject must have run before Start, because the level object's current state is
        // read here.
        DisableTools(_levelObject);
    }

    public void SetLevelObject(LevelObject levelObject)
    {
        this._levelObject = levelObject;
    }

    private void TriggeredEvent(LevelObjectEvent obj)
    {
        if (obj.Target == _levelObject && obj.EventSubtype == LevelObjectEventType.HasNewProblem)
        {
            DisableTools(obj.Target);
        }
    }

    private void DisableTools(LevelObject levelObject)
    {
        foreach (var item in _statedObjects)
        {
            item.CheckState(levelObject.CurrentState.AnimatorStateName);
        }
    }
    private void OnEnable()
    {
        // Skipped before Start has run, because Start subscribes itself; later re-enables restore
        // the listener that OnDisable removed.
        if (_statedObjects != null)
            SceneSingleton<EventManager>.Instance.AddEventListener<LevelObjectEvent>(TriggeredEvent);
    }

    private void OnDisable()
    {
        // The null-conditional allows for the EventManager singleton being gone during teardown.
        SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelObjectEvent>(TriggeredEvent);
    }
}
