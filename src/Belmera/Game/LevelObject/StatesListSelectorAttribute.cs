using System;

namespace Belmera.Game.LevelObject
{
    // Marks a field that names states of the object's LevelObject (an inspector picker in the editor).
    [AttributeUsage(AttributeTargets.Field)]
    public class StatesListSelectorAttribute : Attribute
    {
    }
}
