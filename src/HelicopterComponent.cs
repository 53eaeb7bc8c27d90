/*
 * Carries one rescued object from a completed collection task to a landing point. When a
 * TaskInQueueEvent reports that collectVictimTask is complete, PickUp remembers the task's target.
 * When this object's own state then changes to AtBase, DropOff moves that target to the landing
 * point and sets its state to RunToBase. A second pickup before a drop-off replaces the first, and
 * targets whose names contain Observation or Seismological are never carried.
 */
using UnityEngine;
using Belmera.Game.LevelObject;
using Belmera.Game.TaskManagement;
using Belmera.Utils.Singleton;
using Belmera.Common.Events;
using Belmera.Game.LevelObject.Components.Runner;

public class HelicopterComponent : MonoBehaviour
{
    [SerializeField] private Task collectVictimTask;
    private string DesantPointTag = "LandingPoint";
    private Transform desantPoint;
    private GameObject victim;
    private LevelObject levelObject;

    void OnEnable()
    {
        // Requires an object tagged LandingPoint to be in the scene when this component is
        // enabled.
        desantPoint = GameObject.FindGameObjectWithTag(DesantPointTag).transform;
        levelObject = GetComponent<LevelObject>();

        SceneSingleton<EventManager>.Instance
            .AddEventListener<TaskInQueueEvent>(OnTaskEvent);
        SceneSingleton<EventManager>.Instance
            .AddEventListener<LevelObjectEvent>(OnLevelObjectEvent);
        SceneSingleton<EventManager>.Instance
            .AddEventListener<RunnerComponentEvent>(OnRunnerComponentEvent);
    }

    private void OnLevelObjectEvent(LevelObjectEvent levelObjectEvent)
    {
        if (levelObjectEvent.EventSubtype == LevelObjectEventType.STATE_CHANGED)
        {
            // State changes of every level object arrive here, so only this object's own change is
            // acted on.
            if (levelObjectEvent.Target != levelObject)
            {
                return;
            }

            if (levelObject.CurrentStateName == "AtBase")
            {
                DropOff();
            }
        }
    }

    private void OnRunnerComponentEvent(RunnerComponentEvent obj)
    {
    }

    void OnDisable()
    {
        // The null-conditional skips removal when the EventManager instance is null at disable
        // time.
        SceneSingleton<EventManager>.Instance?
            .RemoveEventListener<TaskInQueueEvent>(OnTaskEvent);
        SceneSingleton<EventManager>.Instance?
            .RemoveEventListener<RunnerComponentEvent>(OnRunnerComponentEvent);
        SceneSingleton<EventManager>.Instance?
            .RemoveEventListener<LevelObjectEvent>(OnLevelObjectEvent);
    }

    private void OnTaskEvent(TaskInQueueEvent taskInQueueEvent)
    {
        if (taskInQueueEvent.EventSubtype == TaskManagerEventType.COMPLETED_TASK)
        {
            if (taskInQueueEvent.Target.Task == collectVictimTask)
            {
                PickUp(taskInQueueEvent.Target);
            }
        }
    }

    private void PickUp(TaskInQueue obj)
    {
        Debug.Log("PickUp");

        if (!obj.Target.gameObject.name.Contains("Observation") &&
            !obj.Target.gameObject.name.Contains("Seismological"))
        {
            victim = obj.Target.gameObject;
        }
    }

    private void DropOff()
    {
        Debug.Log("DropOff");

        if (victim == null) return;

        if (!victim.name.Contains("Observation") &&
            !victim.name.Contains("Seismological"))
        {
            victim.transform.position = desantPoint.position;
            victim.GetComponent<LevelObject>().CurrentStateName = "RunToBase";
        }

        // Cleared in every case, so a second AtBase change moves nothing.
        victim = null;
    }
}
