/*
 * Reacts to a marauder's animation tasks finishing according to its current state. Robbery stops
 * production at matching buildings. RunToJail raises the arrested event and restarts production.
 * RunToExit raises the escaped event. If the building for its point tag is destroyed, it switches
 * the marauder to RunToExit.
 */
using Belmera.Common.Events;
using Belmera.Game.LevelObject;
using Belmera.Utils.Singleton;
using System;
using UnityEngine;

public class MarauderComponent : MonoBehaviour
{
    [HideInInspector]
    public string myPointTag;
    /// <summary>
    /// Static events shared by all marauders. Each listener filters by the passed tag and instance.
    /// </summary>
    public static Action<MarauderComponent, string> MarauderArrestedHandler;
    public static Action<MarauderComponent, string> MarauderEscapedHandler;            
    private LevelObject levelObject;    


    private void Start()
    {
        levelObject = GetComponent<LevelObject>();
        SceneSingleton<EventManager>.Instance.AddEventListener<LevelObjectEvent>(OnLevelObjectEvent);
        // Building destruction is announced by tag, and only marauders with the same tag react.
        BuildingUnderMarauder.DestroyHandler += OnTargetDestroyed;
    }

    private void OnTargetDestroyed(string obj)
    {
        if (myPointTag == obj)
        {
            levelObject.CurrentStateName = "RunToExit";
        }
    }    

    private void OnLevelObjectEvent(LevelObjectEvent levelObjectEvent)
    {
        // Мурзила закончил какую-то анимационную задачу
        if (levelObjectEvent.Target == levelObject && levelObjectEvent.EventSubtype == LevelObjectEventType.TaskFinished)
        {            
        if (levelObject.CurrentStateName == "Robbery")
            {                
                foreach (BuildingUnderMarauder building in FindObjectsOfType<BuildingUnderMarauder>())
                {
                    // Every BuildingUnderMarauder in the scene is told, and each one is given the
                    // tag so it can decide whether it is affected.
                    building.StopProduction(myPointTag);
                }
            }

            // Если Мурзиле бежать в тюрьму, немедленно сообщи об этом тюрьме, дабы та встала на паузу
            if (levelObject.CurrentStateName == "RunToJail")
            {
                MarauderArrestedHandler?.Invoke(this, myPointTag);
                Debug.LogError("Arrested");
                foreach (BuildingUnderMarauder building in FindObjectsOfType<BuildingUnderMarauder>())
                {                
                        building.StartProduction(myPointTag);                    
                }
            }

            if (levelObject.CurrentStateName == "RunToExit")
            {
                MarauderEscapedHandler?.Invoke(this, myPointTag);
            }
        }
    }

    private void OnDestroy()
    {
        // The null-conditional skips removal when no EventManager instance is returned during
        // teardown.
        SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelObjectEvent>(OnLevelObjectEvent);
        BuildingUnderMarauder.DestroyHandler -= OnTargetDestroyed;
    }
}
