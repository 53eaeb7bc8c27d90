/*
 * A mouse click on the object's 2D collider sets the target level object to the configured state,
 * then disables the collider and stops listening. Until that click, a task-queue REMOVE event for
 * the configured task enables the collider.
 */
using UnityEngine;
using Belmera.Common.Events;
using Belmera.Game.LevelObject;
using Belmera.Game.TaskManagement;
using Belmera.Utils.Singleton;

public class ClickObject : MonoBehaviour
{
    [SerializeField] private Task task;
    [SerializeField] private LevelObject targetObject;

    [SerializeField]
    private string state = "Initial";

    private Collider2D collider;

    private void Start()
    {
        SceneSingleton<EventManager>.Instance.AddEventListener<TaskInQueueEvent>(OnTaskCompleteEvent);

        collider = GetComponent<Collider2D>();
    }

    private void OnTaskCompleteEvent(TaskInQueueEvent taskInQueueEvent)
    {
        // Проверяем, что событие касается текущей задачи.
        if (taskInQueueEvent.EventSubtype == TaskManagerEventType.REMOVE && taskInQueueEvent.Target.Task == task)
        {
            collider.enabled = true;
        }
    }

    private void OnMouseDown()
    {
        targetObject.CurrentStateName = state;
        // The listener goes away together with the collider, so a click works only once; later
        // removals of the task no longer enable it.
        DisableCollider();
    }

    private void DisableCollider()
    {
        collider.enabled = false;
        SceneSingleton<EventManager>.Instance?.RemoveEventListener<TaskInQueueEvent>(OnTaskCompleteEvent);
    }

    private void OnDestroy()
    {
        SceneSingleton<EventManager>.Instance?.RemoveEventListener<TaskInQueueEvent>(OnTaskCompleteEvent);
    }
}
