using UnityEngine;

namespace Belmera.Common.Triggers
{
    public abstract class BaseTrigger : ScriptableObject
    {
        // A fresh handler per call.
        public abstract ITriggerHandler GetHandler();
    }
}
