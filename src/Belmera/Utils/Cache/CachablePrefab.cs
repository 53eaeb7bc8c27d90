using UnityEngine;

namespace Belmera.Utils.Cache
{
    // Marks a prefab whose instances PrefabsCache pools.
    public class CachablePrefab : MonoBehaviour
    {
        // On an instance: the prefab it was made from.
        internal CachablePrefab Prefab { get; set; }
    }
}
