/*
 * Subtypes for dialog events: Show and Hide.
 */
using Belmera.Common.Events;

namespace Level.Dialogs
{
    public enum DialogEventType
    {
        Show, Hide
    }
}
