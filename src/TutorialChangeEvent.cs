/*
 * Event whose tutorial change subtype is set from the constructor; no target is assigned here.
 */
using Belmera.Common.Events;
using UnityEngine;

public class TutorialChangeEvent : BaseEvent<TutorialChangeEventType, GameObject>
{
    public TutorialChangeEvent(TutorialChangeEventType subtype)
    {
        EventSubtype = subtype;
    }
}
