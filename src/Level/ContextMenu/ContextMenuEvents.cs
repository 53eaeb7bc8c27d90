/*
 * Subtype enums for context menu events and for blocked path events.
 */
using Belmera.Common.Events;
using UnityEngine;


namespace Level.ContextMenu
{
    public enum ContextMenuEventType
    {
        Show, NO_RESOURCE
    }
    
    public enum BlockedPathEventType
    {
        NO_PATH
    }
}
