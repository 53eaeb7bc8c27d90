/*
 * Shows work progress for one work component as an image fill. SetWorkComponent binds the
 * component and its level object and activates this object. Each WORKED event for that level
 * object records whether its state equals workingState, and Update fills the image with
 * WorkProgress while it does and with 0 otherwise.
 */
using Belmera.Game.LevelObject.Components.Work;
using UnityEngine;
using UnityEngine.UI;
using Belmera.Common.Events;
using Belmera.Game.LevelObject;
using Belmera.Utils.Singleton;

public class ResourceTimer : MonoBehaviour
{
    [SerializeField]
    private Image fillImage;
    
    private WorkComponent workComponent;
    
    [SerializeField]
    private string workingState;
    
    private LevelObject levelObject;
    
    private bool isWorking;
    
    private void Start()
    {
        SceneSingleton<EventManager>.Instance.AddEventListener<LevelObjectEvent>(OnLevelObjectEvent);
    }
    
    public void SetWorkComponent(WorkComponent obj)
    {
        workComponent = obj;
        levelObject = obj.LevelObject;
        gameObject.SetActive(true);
    }

    protected virtual void OnLevelObjectEvent(LevelObjectEvent obj)
    {
        if (obj.Target == levelObject && obj.EventSubtype == LevelObjectEventType.WORKED)
        {
            isWorking = obj.Target.CurrentStateName == workingState;
        }
    }
    
    void Update()
    {
        // A destroyed work component tests false, so the timer deactivates itself and is free to
        // be bound again.
        if (workComponent)
        {
            if (isWorking)
            {
                fillImage.fillAmount = workComponent.WorkProgress;
            }
            else
            {
                fillImage.fillAmount = 0f;
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelObjectEvent>(OnLevelObjectEvent);
    }
}
