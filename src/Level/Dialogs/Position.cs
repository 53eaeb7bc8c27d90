/*
 * Enum of dialog positions, with Default first so it is the zero value.
 */
using Belmera.Common.Events;
using Belmera.Game.LevelObject;
using Belmera.Game.Resources;
using UnityEngine;

namespace Level.Dialogs
{
    public enum Position
    { Default, Left, Right, Third }
}
