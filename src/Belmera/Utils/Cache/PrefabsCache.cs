using System.Collections.Generic;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Utils.Cache
{
    // A pool of inactive instances per prefab; freed instances wait under the cache.
    public class PrefabsCache : ApplicationSingleton<PrefabsCache>
    {
        private readonly Dictionary<CachablePrefab, List<CachablePrefab>> _free = new Dictionary<CachablePrefab, List<CachablePrefab>>();

        // Makes sure at least count free instances of the prefab are waiting.
        public void CheckPrefabForCache(CachablePrefab prefab, int count)
        {
            List<CachablePrefab> free = GetFree(prefab);
            while (free.Count < count)
            {
                CachablePrefab instance = Create(prefab);
                instance.gameObject.SetActive(false);
                free.Add(instance);
            }
        }

        // An active instance of the prefab: a free one, else a new one.
        public GameObject GetCachedInstanceForPrefab(CachablePrefab prefab)
        {
            List<CachablePrefab> free = GetFree(prefab);
            if (free.Count == 0)
            {
                return Create(prefab).gameObject;
            }
            CachablePrefab instance = free[free.Count - 1];
            free.RemoveAt(free.Count - 1);
            instance.gameObject.SetActive(true);
            return instance.gameObject;
        }

        // Takes back an instance handed out by GetCachedInstanceForPrefab.
        public void FreeCachedInstance(CachablePrefab instance)
        {
            instance.gameObject.SetActive(false);
            instance.transform.SetParent(transform, false);
            GetFree(instance.Prefab).Add(instance);
        }

        // Instances destroyed with their scene are dropped.
        private List<CachablePrefab> GetFree(CachablePrefab prefab)
        {
            if (!_free.TryGetValue(prefab, out List<CachablePrefab> free))
            {
                free = new List<CachablePrefab>();
                _free[prefab] = free;
            }
            free.RemoveAll(instance => instance == null);
            return free;
        }

        private CachablePrefab Create(CachablePrefab prefab)
        {
            CachablePrefab instance = Instantiate(prefab, transform);
            instance.Prefab = prefab;
            return instance;
        }
    }
}
