/*
 * Checks at start whether the building stands within 0.6 units of a MarauderPoint, MarauderPoint2
 * or MarauderPoint3 object and disables itself if not. Otherwise it keeps the point's tag and
 * raises BuildedHandler with it at start and on WORKED events, but only while its level object is
 * in the Working state. StopProduction for that tag cancels the work task, shows the icon and
 * switches to Robbery; StartProduction sets Working and hides the icon. OnDestroy raises
 * DestroyHandler with the tag.
 */
using UnityEngine;
using System.Linq;
using Level.Tutorial;
using Belmera.Common.Events;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.Work;
using Belmera.Game.TaskManagement;
using Belmera.Utils.Singleton;

public class BuildingUnderMarauder : MonoBehaviour
{
    [SerializeField]
    private GameObject icon;

    public static System.Action<string> BuildedHandler;
    public static System.Action<string> DestroyHandler;

    private LevelObject levelObject;

    private string pointTag;
    private void Start()
    {
        var allTaggedObjects = GameObject.FindGameObjectsWithTag("MarauderPoint").ToList();
        allTaggedObjects.AddRange(GameObject.FindGameObjectsWithTag("MarauderPoint2"));
        allTaggedObjects.AddRange(GameObject.FindGameObjectsWithTag("MarauderPoint3"));
        bool isBuildedInMarauderPoint = false;
        foreach (var point in allTaggedObjects)
        {
            var distanceFromMarauderPoint = Vector2.Distance(transform.position, point.transform.position);
            Debug.Log("Distance from MarauderPoint " + distanceFromMarauderPoint, point);
            if (distanceFromMarauderPoint < 0.6f)
            {
                isBuildedInMarauderPoint = true;
                pointTag = point.tag;
                // The levelObject field is not assigned yet at this point, so the component is
                // looked up directly.
                if (GetComponent<LevelObject>().CurrentStateName == "Working")
                {
                    BuildedHandler?.Invoke(pointTag);
                }
                break;
            }
        }

        if (!isBuildedInMarauderPoint)
        {
            enabled = false;
            return;
        }
        levelObject = GetComponent<LevelObject>();
        SceneSingleton<EventManager>.Instance.AddEventListener<LevelObjectEvent>(OnLevelObjectEvent);
    }

    private void OnLevelObjectEvent(LevelObjectEvent obj)
    {
        if (obj.Target != levelObject || obj.EventSubtype != LevelObjectEventType.WORKED)
            return;
        
        // WORKED events in any other state, such as after Robbery, are not announced.
        if (levelObject.CurrentStateName == "Working")
        {
            BuildedHandler?.Invoke(pointTag);
        }
    }

    public void StopProduction(string tag)
    {
        if (tag == pointTag)
        {
            var wc = GetComponent<WorkComponent>();
                SceneSingleton<TaskManager>.Instance.CancelTask(wc.CurrentTask);

                icon.SetActive(true);
                
                // The previous state is not kept, so StartProduction always returns the object to
                // Working.
                levelObject.CurrentStateName = "Robbery";
                
                SceneSingleton<EventManager>.Instance.DispatchEvent(
                    new TutorialStealEvent(TutorialStealEventType.MARAUDER, 0));

        }
    }

    public void StartProduction(string tag)
    {
        if (tag == pointTag)
        {
            levelObject.CurrentStateName = "Working";
            icon.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        DestroyHandler?.Invoke(pointTag);
        SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelObjectEvent>(OnLevelObjectEvent);
    }
}
