/*
 * Drives a single progress bar created by ProgressDrawer for either a work component or an object
 * producer. Each Show overload records its target, sets the first fill value, and subscribes to
 * the events that move it. The handlers filter the shared event streams down to this bar's own
 * target. They update the image fill, or hide the bar, which frees the object in the drawer and
 * destroys this GameObject. OnDestroy drops every listener, so a destroyed bar gets no further
 * events.
 */
using Belmera.Common.Events;
using Belmera.Game.Level;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.Producer;
using Belmera.Game.LevelObject.Components.Producer.ObjectProducer;
using Belmera.Game.LevelObject.Components.UIElementsPositions;
using Belmera.Game.LevelObject.Components.Work;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;

public class WorkProgress : MonoBehaviour
{
	[SerializeField] private Image _bar;
	private WorkComponent _workComponent;
	public ProgressDrawer progressDrawer;
	private ObjectProducerComponent _objProducerComponent;
	private LevelObject levelObject;
	
	public void Show(WorkComponent workComponent)
	{
		_workComponent = workComponent;

		// Work shorter than 1 or an object whose name contains "Trebuchet" gets no bar; Hide
		// destroys it right away.
		if (workComponent.WorkTime < 1 || workComponent.LevelObject.name.Contains("Trebuchet"))
		{
			SceneSingleton<EventManager>.Instance?.RemoveEventListener<ObjectProducerEvent>(OnProducerComponentEvent);
			Hide();
			return;
		}
		
		// Removal is watched here only when no producer shares the object; otherwise no
		// LevelObjectEvent listener is added.
		if (workComponent.GetComponent<ObjectProducerComponent>() == null)
		{
			SceneSingleton<EventManager>.Instance.AddEventListener<LevelObjectEvent>(OnLevelObjectEvent);
		}
		SceneSingleton<EventManager>.Instance.AddEventListener<WorkComponentEvent>(OnWorkComponentEvent);
		levelObject = workComponent.LevelObject;
		_bar.fillAmount = workComponent.WorkProgress;

		// If the object's current state name appears in its IgnoringStates list, the bar is
		// dropped as soon as it is shown.
		var ignored = workComponent.GetComponent<IgnoringStates>();
		if (ignored != null)
			if (ignored.States.Count != 0)
				foreach (var state in ignored.States)
					if (state == _workComponent.LevelObject.CurrentStateName)
					{
						SceneSingleton<EventManager>.Instance?.RemoveEventListener<WorkComponentEvent>(OnWorkComponentEvent);
						Hide();
						return;
					}
	}

	private void OnLevelObjectEvent(LevelObjectEvent obj)
	{
		// Events come for all level objects, so only this bar's own object is handled, compared by
		// instance id.
		if (obj.Target.GetInstanceID() != levelObject.GetInstanceID()) { return; }
		if (obj.EventSubtype == LevelObjectEventType.Removed)
		{
			SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelObjectEvent>(OnLevelObjectEvent);
			SceneSingleton<EventManager>.Instance?.RemoveEventListener<ObjectProducerEvent>(OnProducerComponentEvent);
			Hide();
		}
	}

	public void Show(ObjectProducerComponent objProducerComponent)
	{
		_objProducerComponent = objProducerComponent;
		// A producer already at full progress needs no bar, so it is hidden immediately.
		if (objProducerComponent.Progress >= 1f)
		{
			SceneSingleton<EventManager>.Instance?.RemoveEventListener<ObjectProducerEvent>(OnProducerComponentEvent);
			HideObjectProducer();
			return;
		}
		levelObject = objProducerComponent.LevelObject;
		
		SceneSingleton<EventManager>.Instance.AddEventListener<LevelObjectEvent>(OnLevelObjectEvent);
		SceneSingleton<EventManager>.Instance.AddEventListener<ObjectProducerEvent>(OnProducerComponentEvent);
		_bar.fillAmount = objProducerComponent.Progress;
	}
	private void OnProducerComponentEvent(ObjectProducerEvent obj)
	{
		// Every producer raises these events; any other subtype from this bar's own producer ends
		// the bar.
		if (obj.Target != _objProducerComponent) { return; }

		if (obj.EventSubtype == ObjectProducerEventType.ProgressChanged)
		{
			_bar.fillAmount = obj.Target.Progress;
		} else
		{
			SceneSingleton<EventManager>.Instance?.RemoveEventListener<ObjectProducerEvent>(OnProducerComponentEvent);
			HideObjectProducer();
		}
	}

	private void OnWorkComponentEvent(WorkComponentEvent workComponentEvent)
	{
		if (workComponentEvent.Target != _workComponent) { return; }

		// StateChanged only refreshes the fill; Completed and any other subtype remove the
		// listener and hide the bar.
		if (workComponentEvent.EventSubtype == WorkComponentEventType.Completed)
		{
			SceneSingleton<EventManager>.Instance?.RemoveEventListener<WorkComponentEvent>(OnWorkComponentEvent);
			Hide();
		} else if (workComponentEvent.EventSubtype == WorkComponentEventType.StateChanged)
		{
			_bar.fillAmount = workComponentEvent.Target.WorkProgress;
		} else
		{
			SceneSingleton<EventManager>.Instance?.RemoveEventListener<WorkComponentEvent>(OnWorkComponentEvent);
			Hide();
		}
	}

	private void Hide()
	{
		// Unity's bool check on a component is false when it is null or destroyed; in that case
		// levelObject, set by either Show, is used to free the drawer entry.
		if (_workComponent)
		{
			progressDrawer.RemoveBar(_workComponent.LevelObject);
			_workComponent = null;
		}
		else
		{
			progressDrawer.RemoveBar(levelObject);
		}

		// Destroy takes effect after the current update, and OnDestroy then removes any listeners
		// still registered.
		Destroy(gameObject);
	}
	private void HideObjectProducer()
	{
		// Clearing the reference makes later producer events fail the target check in
		// OnProducerComponentEvent.
		progressDrawer.RemoveBar(_objProducerComponent.LevelObject);
		_objProducerComponent = null;

		Destroy(gameObject);
	}

	private void OnDestroy()
	{
		SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelObjectEvent>(OnLevelObjectEvent);
		SceneSingleton<EventManager>.Instance?.RemoveEventListener<WorkComponentEvent>(OnWorkComponentEvent);
		SceneSingleton<EventManager>.Instance?.RemoveEventListener<ObjectProducerEvent>(OnProducerComponentEvent);
	}
}
