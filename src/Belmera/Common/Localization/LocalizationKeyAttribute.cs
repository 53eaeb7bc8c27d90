using System;
using UnityEngine;

namespace Belmera.Common.Localization
{
    // Marks a string field as a localization key (the inspector picks it from the keys).
    [AttributeUsage(AttributeTargets.Field)]
    public class LocalizationKeyAttribute : PropertyAttribute
    {
    }
}
