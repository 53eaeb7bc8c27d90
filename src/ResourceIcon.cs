/*
 * Shows a resource sprite over a worker when a job it was sent to finishes. It hides the sprite
 * when a runner backpack event for this same level object arrives. OnEnable caches the sibling
 * WorkerComponent and LevelObject and subscribes both handlers, and OnDisable removes them. The
 * two handlers share a name and are told apart by their event type.
 */
using System.Linq;
using Belmera.Common.Events;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.Runner;
using Belmera.Game.LevelObject.Components.Work;
using Belmera.Game.LevelObject.Components.Worker;
using Belmera.Game.Resources;
using Belmera.Utils.Singleton;
using UnityEngine;

public class ResourceIcon : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer spriteRenderer;

    private WorkerComponent worker;
    private LevelObject levelObject;

    private void OnEnable()
    {
        worker = GetComponent<WorkerComponent>();
        levelObject = GetComponent<LevelObject>();
        SceneSingleton<EventManager>.Instance.AddEventListener<WorkComponentEvent>(OnAddResource);
        SceneSingleton<EventManager>.Instance.AddEventListener<RunnerBackpackEvent>(OnAddResource);
    }
    private void OnAddResource(WorkComponentEvent obj)
    {
        // All four conditions must hold: the worker has a task, the finished work belongs to the
        // object that started that task, the event is a completion, and that object offers
        // resources.
        if (worker.CurrentTask != null && worker.CurrentTask.Initiator == obj.Target.LevelObject &&
            obj.EventSubtype == WorkComponentEventType.Completed && obj.Target.HasResorcesForWorker())
            {
                var resources =
                    obj.Target.GetResourcesForWorker(obj.Target.LevelObject.CurrentStateName)
                        .ToArray();

                if (resources != null && resources.Length > 0)
                {
                    try
                    {
                        spriteRenderer.sprite = resources[0].Resource.Sprite[0];
                        spriteRenderer.enabled = true;
                    }
                    catch
                    {
                        // A missing resource, a missing sprite array or an empty one throws inside
                        // the try and is only logged, leaving the icon as it was.
                        Debug.LogError("Resource sprite is null");
                    }

                }
            }
    }
    private void OnDisable()
    {
        SceneSingleton<EventManager>.Instance?.RemoveEventListener<WorkComponentEvent>(OnAddResource);
        SceneSingleton<EventManager>.Instance?.RemoveEventListener<RunnerBackpackEvent>(OnAddResource);
    }

    private void OnAddResource(RunnerBackpackEvent obj)
    {
        // Matches by level object, so only this unit's backpack events hide the icon.
        if (obj.Target.LevelObject == levelObject)
        {
            spriteRenderer.enabled = false;
        }
    }
}
