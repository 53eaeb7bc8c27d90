namespace Belmera.Utils.Singleton
{
    // One per run: the first instance survives scene loads, a later duplicate destroys itself.
    public abstract class ApplicationSingleton<T> : SceneSingleton<T> where T : ApplicationSingleton<T>
    {
        protected override void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            DontDestroyOnLoad(gameObject);
            base.Awake();
        }
    }
}
