/*
 * Shows the arrow sprite over this level object when three things hold: its current state has
 * tasks, a free work waypoint exists on the edges of the object tagged "SAR Base", and the first
 * task is available. Start hides the arrow and runs Init at once if the level has already started;
 * otherwise Init waits for the LevelReady event. Init subscribes to resource and level-object
 * events unless the upgrade task is restricted. Each of those events reruns UpdateState, and
 * OnDestroy removes all three listeners.
 */
using Belmera.Common.Events;
using Belmera.Game.Arrow;
using Belmera.Game.Job;
using Belmera.Game.Level;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.Work;
using Belmera.Game.NavGraph;
using Belmera.Game.Resources;
using Belmera.Game.TaskManagement;
using Belmera.Utils.Singleton;
using System.Linq;
using UnityEngine;

public class UpgradeAvailableComponent : MonoBehaviour
{
	[SerializeField]
	private Sprite yellowIcon;
	[SerializeField]
	private SpriteRenderer arrowSpriteRenderer;
	[SerializeField]
	private Task upgradeTask;

	private LevelObject levelObject;
	private Task task;
	private bool isInited;

	void Start()
	{
		arrowSpriteRenderer.enabled = false;		
		levelObject = GetComponent<LevelObject>();
		UpdateState();
		// An object spawned after the level started would never see LevelReady, so it has to
		// initialise here.
		if (SceneSingleton<Belmera.Game.Level.Level>.Instance.Started)
		{
			Init();
		}
		else
		{
			SceneSingleton<EventManager>.Instance.AddEventListener<LevelEvent>(OnLevelEvent);
		}
	}

	private void Init()
	{
		// When the level restricts the upgrade task, no listeners are added, so later resource or
		// object changes never refresh the arrow.
		if (SceneSingleton<Belmera.Game.Level.Level>.Instance.LevelConfig.RestrictedTasks.Contains(upgradeTask))
		{
			arrowSpriteRenderer.enabled = false;
			return;
		}
		SceneSingleton<EventManager>.Instance.AddEventListener<ResourceValueEvent>(OnResourceValueEvent);
		SceneSingleton<EventManager>.Instance.AddEventListener<LevelObjectEvent>(OnLevelObjectEvent);
		isInited = true;
	}

	private void OnLevelEvent(LevelEvent levelEvent)
	{
		if (levelEvent.EventSubtype == LevelEventType.LevelReady)
		{
			// The isInited guard stops a second LevelReady from subscribing the handlers twice.
			if (!isInited)
			{
				Init();
			}
		}
	}

	private void UpdateState()
	{
		if (levelObject != null && levelObject.CurrentState != null)
		{
			if (levelObject.CurrentState.Tasks.Count > 0)
			{
				// The arrow is switched on first, and each failed check below switches it off
				// again.
				arrowSpriteRenderer.enabled = true;

				GameObject sarBase = GameObject.FindGameObjectWithTag("SAR Base");

				WorkComponent workComponent = GetComponent<WorkComponent>();
				if (sarBase == null)
				{
					arrowSpriteRenderer.enabled = false;
					return;
				}

				NavGraphPoint sarBasePoint = sarBase.GetComponent<NavGraphPoint>();

				try
				{
					(WorkWaypoint, float) nearestWaypoint = workComponent.GetNearestFreeWaypointWithDistance(sarBasePoint.AffectedEdges, false);
					// A null waypoint means no free waypoint was found on the base's edges; the
					// distance in Item2 is ignored.
					if (nearestWaypoint.Item1 != null)
					{
						task = levelObject.CurrentState.Tasks[0];
						if (task.IsTaskAvailable(levelObject))
						{
							arrowSpriteRenderer.sprite = yellowIcon;
						}
						else
						{
							arrowSpriteRenderer.enabled = false;
						}
					}
					else
					{
						arrowSpriteRenderer.enabled = false;
					}
				}
				catch
				{
					Debug.LogError("Error in CheckTaskAvailable " + gameObject.name, gameObject);
				}
			}
			else
			{
				arrowSpriteRenderer.enabled = false;
			}
		}

	}
	private void OnLevelObjectEvent(LevelObjectEvent obj)
	{
		// These events fire for every level object, so instance IDs filter out everything but this
		// one.
		if (obj.Target.GetInstanceID() != levelObject.GetInstanceID())
		{
			return;
		}

		if (obj.EventSubtype != LevelObjectEventType.LevelObjectInited)
		{
			return;
		}
		UpdateState();
	}

	private void OnResourceValueEvent(ResourceValueEvent obj)
	{
		UpdateState();
	}

	private void OnDestroy()
	{
		// The null-conditional calls skip removal whenever no EventManager instance is returned.
		SceneSingleton<EventManager>.Instance?.RemoveEventListener<ResourceValueEvent>(OnResourceValueEvent);
		SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelEvent>(OnLevelEvent);
		SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelObjectEvent>(OnLevelObjectEvent);
	}
}
