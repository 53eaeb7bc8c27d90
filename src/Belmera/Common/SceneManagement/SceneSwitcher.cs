/*
 * Loads a named scene in Single mode, which replaces every loaded scene, and reports the load as
 * events on the scene's EventManager. SwitchScene starts the Switch coroutine. Switch sends
 * SceneSwitchStarted with 0, then one AsyncProgress per frame with Unity's progress until the
 * operation is done, then AsyncComplete with 1.
 */
using System.Collections;
using Belmera.Common.Events;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belmera.Common.SceneManagement
{
    // Loads a scene in place of the current ones, reporting its progress with SceneSwitcherEvents.
    public class SceneSwitcher : ApplicationSingleton<SceneSwitcher>
    {
        public void SwitchScene(string sceneName)
        {
            StartCoroutine(Switch(sceneName));
        }

        private IEnumerator Switch(string sceneName)
        {
            Dispatch(SceneSwitcherEventType.SceneSwitchStarted, 0);
            AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single);
            while (!operation.isDone)
            {
                Dispatch(SceneSwitcherEventType.AsyncProgress, operation.progress);
                yield return null;
            }
            Dispatch(SceneSwitcherEventType.AsyncComplete, 1);
        }

        private void Dispatch(SceneSwitcherEventType type, float progress)
        {
            SceneSingleton<EventManager>.Instance.DispatchEvent(new SceneSwitcherEvent(type, this, progress));
        }
    }
}
