/*
 * Checks at start whether the building stands within 0.6 units of an AnimalPoint, AnimalPoint2 or
 * AnimalPoint3 object and disables itself if not. If it does, it keeps that point's tag and raises
 * BuildedHandler with it at start and on each WORKED event of its own level object. StopProduction
 * and StartProduction act only for that tag: stopping cancels the work task, shows the icon and
 * switches to Stealing; starting restores the saved state and hides the icon. OnDestroy raises
 * DestroyHandler with the tag.
 */
using UnityEngine;
using System.Linq;
using Level.Tutorial;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.Work;
using Belmera.Game.TaskManagement;
using Belmera.Utils.Singleton;
using Belmera.Common.Events;

public class BuildingUnderAnimal : MonoBehaviour
{
    [SerializeField]
    private GameObject icon;

    /// <summary>
    /// Static events shared by every instance; handlers receive the tag of the point the building
    /// stands on.
    /// </summary>
    public static System.Action<string> BuildedHandler;
    public static System.Action<string> DestroyHandler;

    private LevelObject levelObject;

    private string pointTag;

    /// <summary>
    /// Holds the state in effect before StopProduction so StartProduction can put it back.
    /// </summary>
    private string currentStateName;
    private void Start()
    {
        // позиция добычи питомца
        var allTaggedObjects = GameObject.FindGameObjectsWithTag("AnimalPoint").ToList();
        allTaggedObjects.AddRange(GameObject.FindGameObjectsWithTag("AnimalPoint2"));
        allTaggedObjects.AddRange(GameObject.FindGameObjectsWithTag("AnimalPoint3"));
        bool isBuildedInAnimalPoint = false;
        foreach (var point in allTaggedObjects)
        {
            // Only x and y count: a building at (1, 0) and a point at (1.5, 0) are 0.5 apart,
            // under the 0.6 limit, so they match.
            var distanceFromAnimalPoint = Vector2.Distance(transform.position, point.transform.position);
            Debug.Log("Distance from AnimalPoint " + distanceFromAnimalPoint, point);
            if (distanceFromAnimalPoint < 0.6f)
            {
                isBuildedInAnimalPoint = true;
                pointTag = point.tag;
                BuildedHandler?.Invoke(pointTag);
                break;
            }
        }

        if (!isBuildedInAnimalPoint)
        {
            // pointTag stays null and no listener is added, yet OnDestroy still runs and passes
            // null to DestroyHandler.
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
        
        BuildedHandler?.Invoke(pointTag);
    }

    public void StopProduction(string tag)
    {
        if (tag == pointTag)
        {
            var wc = GetComponent<WorkComponent>();
            SceneSingleton<TaskManager>.Instance.CancelTask(wc.CurrentTask);

            icon.SetActive(true);
            currentStateName = levelObject.CurrentStateName;
            levelObject.CurrentStateName = "Stealing";
                
            SceneSingleton<EventManager>.Instance.DispatchEvent(
                new TutorialStealEvent(TutorialStealEventType.ANIMAL, 0));
        }
    }

    public void StartProduction(string tag)
    {
        if (tag == pointTag)
        {
            levelObject.CurrentStateName = currentStateName;
            icon.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        DestroyHandler?.Invoke(pointTag);
        SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelObjectEvent>(OnLevelObjectEvent);
    }
}
