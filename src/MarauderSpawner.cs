/*
 * Spawns marauders at this spawner's position, up to one per object tagged with its point tag, and
 * tracks those that are alive. It spawns when a matching building is built (if waitForBuild is
 * set) after a real-time pause, or when its own Spawn task finishes. Arrested or escaped marauders
 * are removed from the list and set the spawner to Pause or Idle. Destruction of its target
 * building cancels pending spawns.
 */
using Belmera.Common.Events;
using Belmera.Game.LevelObject;
using Belmera.Utils.Singleton;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MarauderSpawner : MonoBehaviour
{
    [SerializeField] private bool waitForBuild;
    [SerializeField] private string marauderPointTag;
    [SerializeField] private GameObject marauderPrefab;
    [SerializeField] private float pauseBeforeSpawn;
    /// <summary>
    /// Replaced in Start by the count of tagged point objects, so the serialized value is not used
    /// at runtime.
    /// </summary>
    [SerializeField] private int maxCount;
    private LevelObject levelObject;
    List<MarauderComponent> marauders;

    void Start()
    {
        marauders = new List<MarauderComponent>();
        levelObject = GetComponent<LevelObject>();
        SceneSingleton<EventManager>.Instance.AddEventListener<LevelObjectEvent>(OnLevelObjectEvent);
        if (waitForBuild)
        {
            // The build event is only subscribed when waitForBuild is set, so otherwise spawning
            // starts only from the spawner's own Spawn task.
            BuildingUnderMarauder.BuildedHandler += OnBuilded;
        }
        BuildingUnderMarauder.DestroyHandler += OnTargetDestroyed;
        MarauderComponent.MarauderArrestedHandler += OnMarauderArrested;
        MarauderComponent.MarauderEscapedHandler += OnMarauderEscaped;
        // Two objects tagged with marauderPointTag give a maxCount of 2.
        maxCount = GameObject.FindGameObjectsWithTag(marauderPointTag).Length;
    }
    private void OnMarauderEscaped(MarauderComponent marauder, string tag)
    {
        // Both the tag and list membership must match, so marauders from other spawners are
        // ignored.
        if (tag == marauderPointTag && marauders.Contains(marauder))
        {
            marauders.Remove(marauder);
            levelObject.CurrentStateName = "Idle";
        }
    }
    private void OnTargetDestroyed(string obj)
    {
        if (obj == marauderPointTag)
        {
            // Cancels a Spawning coroutine that is still waiting, so no marauder appears for a
            // destroyed target.
            StopAllCoroutines();
            levelObject.CurrentStateName = "Idle";
        }
    }
    private void OnBuilded(string pointTag)
    {
        if (pointTag != marauderPointTag)
        {
            return;
        }

        // A paused spawner ignores builds. The arrested handler and a full list both set Pause.
        if (levelObject.CurrentStateName == "Pause")
        {
            return;
        }

        StartCoroutine(Spawning());
    }

    private IEnumerator Spawning()
    {
        // Real-time wait, so the delay is not stretched or stopped by the time scale.
        yield return new WaitForSecondsRealtime(pauseBeforeSpawn);
        Spawn();
    }

    private void OnMarauderArrested(MarauderComponent marauder, string myPointTag)
    {
        if (myPointTag == marauderPointTag && marauders.Contains(marauder))
        {
            marauders.Remove(marauder);
            // An arrest pauses this spawner, while an escape sets it to Idle.
            levelObject.CurrentStateName = "Pause";
        }
    }

    private void OnLevelObjectEvent(LevelObjectEvent levelObjectEvent)
    {
        if (levelObjectEvent.Target == levelObject && levelObjectEvent.EventSubtype == LevelObjectEventType.TaskFinished)
        {
            if (levelObject.CurrentStateName == "Spawn")
            {
                Spawn();
            }
        }
    }

    private void Spawn()
    {
        int marauderCount = marauders.Count;
        // With maxCount 2: zero or one living marauders spawn another, exactly two set Pause, and
        // more than two set Idle.
        if (marauderCount < maxCount)
        {
            GameObject marauder = Instantiate(marauderPrefab, transform.position, Quaternion.identity);
            LevelObject marauderLevelObject = marauder.GetComponent<LevelObject>();
            // The point tag picks the marauder's starting run state. Any other tag leaves the
            // prefab's own state unchanged.
            switch (marauderPointTag)
            {
                case "MarauderPoint":
                    marauderLevelObject.CurrentStateName = "RunToBuilding";
                    break;
                case "MarauderPoint2":
                    marauderLevelObject.CurrentStateName = "RunToBuilding2";
                    break;
                case "MarauderPoint3":
                    marauderLevelObject.CurrentStateName = "RunToBuilding3";
                    break;
            }
            marauder.GetComponent<MarauderComponent>().myPointTag = marauderPointTag;
            marauders.Add(marauder.GetComponent<MarauderComponent>());
        }
        else if (marauderCount == maxCount)
        {
            levelObject.CurrentStateName = "Pause";
        }
        else
        {
            levelObject.CurrentStateName = "Idle";
        }
    }
    private void OnDestroy()
    {
        MarauderComponent.MarauderArrestedHandler -= OnMarauderArrested;
        // Removing a handler that was never added does nothing, so this is fine when waitForBuild
        // was false.
        BuildingUnderMarauder.BuildedHandler -= OnBuilded;
        BuildingUnderMarauder.DestroyHandler -= OnTargetDestroyed;
        MarauderComponent.MarauderEscapedHandler -= OnMarauderEscaped;
        SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelObjectEvent>(OnLevelObjectEvent);
    }
}
