/*
 * Shows one view object per worker currently at base. Workers are found by the "Emergency Worker"
 * tag, and the number whose state is "AtBase" decides how many entries of views are active. The
 * list is rebuilt and the views refreshed on three events: any queued task, a state change of a
 * listed worker, and an amount update from this object's own ObjectProducerComponent.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belmera.Common.Events;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.Producer.ObjectProducer;
using Belmera.Game.TaskManagement;
using Belmera.Utils.Singleton;
using UnityEngine;

public class AvailableWorkerController : MonoBehaviour
{
    [SerializeField]
	private List<GameObject> views;

    private List<GameObject> workers;
    private List<LevelObject> workersObjects;

    private ObjectProducerComponent objectProducerComponent;
    
	IEnumerator Start ()
	{
	    objectProducerComponent = GetComponent<ObjectProducerComponent>();
	    // Waits 0.2 s of unscaled time before subscribing and counting; workersObjects stays null
	    // until then, and no handler can run earlier because they are added only after the wait.
	    yield return  new WaitForSecondsRealtime(0.2f);
        SceneSingleton<EventManager>.Instance.AddEventListener<LevelObjectEvent>(OnLevelObjectEvent);
        SceneSingleton<EventManager>.Instance.AddEventListener<TaskInQueueEvent>(OnTaskEvent);
	    SceneSingleton<EventManager>.Instance.AddEventListener<ObjectProducerEvent>(UpdateWorkerList);
	    UpdateWorkers();
	    UpdateView();
	}

    private void UpdateWorkerList(ObjectProducerEvent obj)
    {
        if(obj.Target!=objectProducerComponent)
            return;
        if(obj.EventSubtype!=ObjectProducerEventType.AmountUpdated)
            return;
        UpdateWorkers();
        UpdateView();
    }

    private void OnTaskEvent(TaskInQueueEvent obj)
    {
        UpdateWorkers();
        UpdateView();
    }

    private void OnLevelObjectEvent(LevelObjectEvent obj)
    {
        // Objects outside the last-built list are ignored, so a newly tagged worker counts only
        // after one of the other events rebuilds the list.
        if (obj.EventSubtype == LevelObjectEventType.StateChanged&&
            workersObjects.Contains(obj.Target))
        {
            UpdateWorkers();
            UpdateView();
        }
    }

    void UpdateWorkers()
    {
        workers = GameObject.FindGameObjectsWithTag("Emergency Worker").ToList();
        workersObjects = new List<LevelObject>();
        foreach (var worker  in workers)
        {
            workersObjects.Add(worker.GetComponent<LevelObject>());
        }
    }

    void UpdateView()
    {
        int count = 0;
        foreach (var w in workersObjects)
        {
            if(w.CurrentStateName=="AtBase")
                count++;
        }
        for (int i = 0; i < views.Count; i++)
        {
            // View i is active when i+1 <= count; with count 2 and four views, views 0 and 1 show
            // and views 2 and 3 hide.
            views[i].SetActive(i+1<=count);
        }
        
    }

    private void OnDestroy()
    {
        SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelObjectEvent>(OnLevelObjectEvent);
        SceneSingleton<EventManager>.Instance?.RemoveEventListener<TaskInQueueEvent>(OnTaskEvent);
        SceneSingleton<EventManager>.Instance?.RemoveEventListener<ObjectProducerEvent>(UpdateWorkerList);
    }
}
