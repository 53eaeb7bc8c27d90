/*
 * When a triggering level-object event arrives and its target is in the selected state, Idle by
 * default, cancels the target's current work task through TaskManager; a target with no current
 * task is left alone.
 */
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.Work;
using Belmera.Game.TaskManagement;
using Belmera.Utils.Singleton;
using UnityEngine;

public class CancelTask : TriggeredLevelObject
{
    [StatesListSelector]
    [SerializeField]
    private string state = "Idle";
    protected override void TriggeredEvent(LevelObjectEvent obj)
    {
        if (obj.Target.CurrentStateName == state)
        {
            var comp = obj.Target.GetComponent<WorkComponent>();
            if (comp.CurrentTask != null)
            {
                SceneSingleton<TaskManager>.Instance.CancelTask(comp.CurrentTask);
            }
        }
    }
}
