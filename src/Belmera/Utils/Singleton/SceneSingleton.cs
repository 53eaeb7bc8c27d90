using UnityEngine;

namespace Belmera.Utils.Singleton
{
    // The one live instance per scene, reachable statically; Instance is null when none is alive.
    public abstract class SceneSingleton<T> : MonoBehaviour where T : SceneSingleton<T>
    {
        private static T _instance;

        public static T Instance => _instance != null ? _instance : null;

        protected virtual void Awake()
        {
            _instance = (T)this;
            Init();
        }

        protected virtual void Init()
        {
        }

        protected virtual void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }
    }
}
