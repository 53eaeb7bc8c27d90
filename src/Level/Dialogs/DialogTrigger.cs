/*
 * Trigger asset for dialog events that accepts only events whose target index equals the
 * configured _dialogIndex, so it is tied to one dialog.
 */
using Belmera.Common.Triggers;
using UnityEngine;

namespace Level.Dialogs
{
    [CreateAssetMenu(menuName = "EmergencyCrew/Triggers/Dialog", fileName = "DialogTrigger")]
    public class DialogTrigger : Trigger<DialogEvent, DialogEventType, int>
    {
        [SerializeField] private int _dialogIndex;


        public override bool EventFitsConditions(DialogEvent triggerEvent,
            TriggerHandler<DialogEvent, DialogEventType, int> triggerHandler)
        {
            return triggerEvent.Target == _dialogIndex;
        }
    }
}
