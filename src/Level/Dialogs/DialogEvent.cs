/*
 * Dialog event whose target is an integer dialog index, set together with its subtype.
 */
using Belmera.Common.Events;

namespace Level.Dialogs
{
    public class DialogEvent : BaseEvent<DialogEventType, int>
    {
        public DialogEvent(DialogEventType subtype, int target)
        {
            Target = target;
            EventSubtype = subtype;
        }
    }
}
