// Stand-in for the EasyButtons package: [Button] shows a method as an inspector button (nothing to do here).
using System;

namespace EasyButtons
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ButtonAttribute : Attribute
    {
        public ButtonAttribute()
        {
        }

        public ButtonAttribute(string name) => Name = name;

        public string Name { get; }
    }
}
