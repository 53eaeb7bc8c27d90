/*
 * For each work component announced through the static AddWorkComponentHandler whose object name
 * contains buildingName, binds it to the first inactive timer in the list. When every timer is
 * already active, that component gets no timer.
 */
using System.Collections.Generic;
using Belmera.Game.LevelObject.Components.Work;
using UnityEngine;

public class ResourceTimerGroup : MonoBehaviour
{
    [SerializeField]
    private string buildingName;
    
    [SerializeField]
    private List<ResourceTimer> resourceTimers;
    
    private void Start()
    {
        WorkComponent.AddWorkComponentHandler += WorkComponentSpawned;
    }

    private void WorkComponentSpawned(WorkComponent obj)
    {
        if (obj.gameObject.name.Contains(buildingName))
        {
            foreach (ResourceTimer timer in resourceTimers)
            {
                // SetWorkComponent activates the timer, so the next matching spawn takes the
                // following one.
                if (!timer.gameObject.active)
                {
                    timer.SetWorkComponent(obj);
                    
                    return;
                }
            }
        }
    }
    
    private void OnDestroy()
    {
        WorkComponent.AddWorkComponentHandler -= WorkComponentSpawned;
    }
}
