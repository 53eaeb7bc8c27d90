/*
 * Switches a target level object to a set state when a queued task of the watched kind is deleted
 * and that queue entry targets this object. It listens only while enabled, so deletions that
 * happen while it is disabled are missed.
 */
using Belmera.Common.Events;
using Belmera.Game.LevelObject;
using Belmera.Game.TaskManagement;
using Belmera.Utils.Singleton;
using UnityEngine;

public class SwitcherComponent : MonoBehaviour
{
    [Header("Отслеживаемая задача")]
    [SerializeField] 
    private Task turnOff;

    [Header("Целевой объект")]
    [SerializeField]
    private LevelObject targetObject;

    [Header("Состояние, в которое нужно переключить объект")]
    [SerializeField]
    private string state = "Idle 2";

    private void OnEnable()
    {
        SceneSingleton<EventManager>.Instance.AddEventListener<TaskInQueueEvent>(OnTaskEvent);
    }

    private void OnDisable()
    {
        SceneSingleton<EventManager>.Instance?.RemoveEventListener<TaskInQueueEvent>(OnTaskEvent);
    }

    private void OnTaskEvent(TaskInQueueEvent taskInQueueEvent)
    {
        // Both the deletion subtype and the exact watched task must match; other subtypes and
        // tasks are ignored.
        if (taskInQueueEvent.EventSubtype == TaskManagerEventType.Deleted && taskInQueueEvent.Target.Task == turnOff)
        {
            TurnOff(taskInQueueEvent.Target);
        }
    }

    private void TurnOff(TaskInQueue obj)
    {
        // Compares the entry's target with this game object, so each component reacts only to its
        // own entries even when several watch the same task.
        if (obj.Target.gameObject == gameObject)
        {
            targetObject.CurrentStateName = state;
        }
    }
}
