/*
 * Draws one screen-space progress bar per level object while that object is working or producing.
 * After the level has started it listens for work and producer events. A StateChanged event whose
 * time is at least 0.5 creates a bar for an object that has none yet. The bar is placed at the
 * object's screen position and given to WorkProgress.Show, which keeps the fill up to date. The
 * bar calls RemoveBar when it hides, which lets the object get a new bar later.
 */
using System.Collections;
using System.Collections.Generic;
using Belmera.Common.Events;
using Belmera.Game.Level;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.Producer;
using Belmera.Game.LevelObject.Components.Producer.ObjectProducer;
using Belmera.Game.LevelObject.Components.UIElementsPositions;
using Belmera.Game.LevelObject.Components.Work;
using Belmera.Utils.Singleton;
using UnityEngine;

public class ProgressDrawer : MonoBehaviour
{
    [SerializeField] private GameObject progressPrefab;
    private List<WorkProgress> bars;
    /// <summary>
    /// Level objects that have a live bar; this keeps each object to one bar at a time, and
    /// RemoveBar takes entries out.
    /// </summary>
    private List<LevelObject> objects;

    private void Awake()
    {
        StartCoroutine(Subscribe());
    }

    private IEnumerator Subscribe()
    {
        var lvlconfig = (global::Level.EmergencyCrewLevelConfig)SceneSingleton<Belmera.Game.Level.Level>.Instance.LevelConfig;
        // Listeners are added only once the level reports Started; objects is created in the same
        // synchronous step right after.
        yield return new WaitUntil(() => SceneSingleton<Belmera.Game.Level.Level>.Instance.Started);
        SceneSingleton<EventManager>.Instance.AddEventListener<WorkComponentEvent>(OnWorkComponentEvent);
	    SceneSingleton<EventManager>.Instance.AddEventListener<ObjectProducerEvent>(OnProducerComponentEvent);
        objects = new List<LevelObject>();
    }
    
    private void OnProducerComponentEvent(ObjectProducerEvent obj)
    {
	    if (obj.EventSubtype != ObjectProducerEventType.StateChanged)
	    {
		    return;
	    }
	    // Producers with a state time under 0.5 get no bar, so a bar is never made for them.
	    if (obj.Target.ComponentState.Time < 0.5f)
	    {
		    return;
	    }
	    if (objects.Contains(obj.Target.LevelObject))
	    {
		    return;
	    }

	    objects.Add(obj.Target.LevelObject);
	    GameObject prog = Instantiate(progressPrefab, transform);
	    // The coroutine yields before doing anything, so positioning runs at the end of the frame,
	    // after Show below has already set up the bar.
	    StartCoroutine(WaitForUIUpdate(obj, prog.transform));
	    prog.GetComponent<WorkProgress>().progressDrawer = this;
	    prog.GetComponent<WorkProgress>().Show(obj.Target);
    }
    private IEnumerator WaitForUIUpdate(ObjectProducerEvent obj, Transform progressBar)
    {
	    yield return new WaitForEndOfFrame();
	    UIElementsPositionsComponent positions = obj.Target.LevelObject.GetComponent<UIElementsPositionsComponent>();
	    Transform parent = obj.Target.LevelObject.transform;
	    UIElementPosition pos = null;
	    if (positions != null)
	    {
		    pos = positions.GetUIElementPositionFor(progressPrefab);
	    }

	    // With no UIElementPosition for this prefab, the bar sits at the screen point of the
	    // object's pivot.
	    if (pos == null)
	    {
		    progressBar.position = Camera.main.WorldToScreenPoint(parent.position);
		    progressBar.localScale = Vector3.one;
	    }
	    else
	    {
		    // The offset turns with the object: ElementPosition (0,2,0) on an unrotated object at
		    // (5,0,0) gives world (5,2,0), which is then converted to screen pixels.
		    progressBar.position = Camera.main.WorldToScreenPoint(parent.rotation * pos.ElementPosition +
		                                                          parent.position);
		    progressBar.localScale = Vector3.one;
	    }
    }

    private void OnDestroy()
    {
        // The ?. skips removal when no EventManager instance exists at teardown.
        SceneSingleton<EventManager>.Instance?.RemoveEventListener<WorkComponentEvent>(OnWorkComponentEvent);
	    SceneSingleton<EventManager>.Instance?.RemoveEventListener<ObjectProducerEvent>(OnProducerComponentEvent);
    }

    private void OnWorkComponentEvent(WorkComponentEvent workComponentEvent)
    {
	    // Completed work, events other than StateChanged, and work shorter than 0.5 all leave the
	    // object without a bar.
	    if (workComponentEvent.Target.CurrentStateType == WorkStateType.Completed)
		    return;
        if (workComponentEvent.EventSubtype != WorkComponentEventType.StateChanged)
	        return;
	    if (workComponentEvent.Target.WorkTime < 0.5f)
		    return;
	    if (objects.Contains(workComponentEvent.Target.LevelObject))
	    {
		    return;
	    }	    
	    objects.Add(workComponentEvent.Target.LevelObject);
	    
        // This path places the bar at once, in the same call, instead of waiting for the end of
        // the frame like the producer path.
        GameObject prog = Instantiate(progressPrefab, transform);
        UIElementPosition pos = null;
        var positions = workComponentEvent.Target.LevelObject.GetComponent<UIElementsPositionsComponent>();
        var parent = workComponentEvent.Target.LevelObject.transform;
        if (positions != null)
        {
	        pos = positions.GetUIElementPositionFor(progressPrefab);
        }

        if (pos == null)
        {
	        prog.transform.position = Camera.main.WorldToScreenPoint(parent.position);
	        prog.transform.localScale = Vector3.one;
        }
        else
        {
	        prog.transform.position = Camera.main.WorldToScreenPoint(parent.rotation * pos.ElementPosition +
	                                                                 parent.position);
	        prog.transform.localScale = Vector3.one;
        }
        
        prog.GetComponent<WorkProgress>().progressDrawer = this;
        prog.GetComponent<WorkProgress>().Show(workComponentEvent.Target);
        
    }
    
    /// <summary>
    /// Called by WorkProgress when a bar hides; after this, the next qualifying event for the
    /// object creates a fresh bar, and removing an object that is not tracked does nothing.
    /// </summary>
    public void RemoveBar(LevelObject obj)
    {
	    objects.Remove(obj);
    }
}
