// Stand-in for Unity's UnityEngine.SceneManagement and AsyncOperation: scenes are builders registered with Engine.RegisterScene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's AsyncOperation, this has no completed event or allowSceneActivation, so a
    /// load always finishes by itself in SceneManager.Tick.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        internal Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }

    public static class SceneManager
    {
        private class Load
        {
            public string Name;
            public LoadSceneMode Mode;
            public AsyncOperation Operation;
            public int Frames;
        }

        private static readonly List<Load> _loads = new List<Load>();
        private static Scene _activeScene;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => _activeScene;

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!Engine.HasScene(sceneName))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been registered.");
                return null;
            }
            var load = new Load { Name = sceneName, Mode = mode, Operation = new AsyncOperation() };
            _loads.Add(load);
            return load.Operation;
        }

        // Loads queue up; the first one's progress rises over two frames and it completes in the third.
        internal static void Tick()
        {
            if (_loads.Count == 0)
            {
                return;
            }
            var load = _loads[0];
            load.Frames++;
            if (load.Frames < 3)
            {
                load.Operation.progress = load.Frames * 0.45f;
                return;
            }
            _loads.RemoveAt(0);
            LoadNow(load.Name, load.Mode);
            load.Operation.progress = 1;
            load.Operation.isDone = true;
        }

        internal static void LoadNow(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                Engine.UnloadScenes();
            }
            Engine.Build(sceneName);
            var scene = new Scene(sceneName);
            if (mode == LoadSceneMode.Single)
            {
                _activeScene = scene;
            }
            try
            {
                sceneLoaded?.Invoke(scene, mode);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static void Reset()
        {
            _loads.Clear();
            _activeScene = default;
            sceneLoaded = null;
        }
    }
}
