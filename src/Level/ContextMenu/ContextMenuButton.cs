/*
 * Inspector-serializable entry mapping a list of tasks to hover, normal and pressed sprites, read
 * by ContextMenu.GetSpriteForTask.
 */
using Belmera.Game.TaskManagement;
using UnityEngine;

namespace Level.ContextMenu
{
    [System.Serializable]
    public class ContextMenuButton
    {
        public System.Collections.Generic.List<Task> tasks;
        public Sprite hover;
        public Sprite normal;
        public Sprite pressed;
    }
}
