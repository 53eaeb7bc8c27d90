/*
 * Subtype enum for cursor button events: the pointer moving over and out.
 */
using Belmera.Common.Events;
using UnityEngine;

namespace GameCursor
{
    public enum CursorButtonEventType
    {
        MouseOver, MouseOut
    }
}
