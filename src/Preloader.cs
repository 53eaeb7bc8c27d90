/*
 * Shows a loading bar while scenes switch. Load progress fills the first half; after loading
 * completes, a timed animation fills the rest, then the bar hides and a text object appears. The
 * bar starts hidden and is driven only by the scene switcher events subscribed in Init.
 */
using System;
using System.Collections;
using Profile;
using Belmera.Common.Events;
using Belmera.Common.SceneManagement;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;

public class Preloader : ApplicationSingleton<Preloader>
{
    [SerializeField]
    private Image _progress;

    [SerializeField] 
    private GameObject _text;

    protected override void Init()
    {
        EmergencyCrewPlayerProfile.Initialize();
        gameObject.SetActive(false);
        SceneSingleton<EventManager>.Instance.AddEventListener<SceneSwitcherEvent>(OnSceneSwitcherEvent);
    }

    private void OnDestroy()
    {
        // In a built player, destroying this object terminates the whole process at once. In the
        // editor that would kill the editor itself, so it returns instead.
        if (Application.isEditor)
        {
            return;
        }
        System.Diagnostics.Process.GetCurrentProcess().Kill();
    }

    private void OnSceneSwitcherEvent(SceneSwitcherEvent sceneSwitcherEvent)
    {
        switch (sceneSwitcherEvent.EventSubtype)
        {
            case (SceneSwitcherEventType.SceneSwitchStarted):
                _progress.fillAmount = 0;
                gameObject.SetActive(true);
                break;
            case (SceneSwitcherEventType.AsyncProgress):
                // Maps load progress onto the first half of the bar. Progress 0.6 with fill 0
                // gives 0.3; a later 0.8 gives 0.4.
                if (sceneSwitcherEvent.Progress > _progress.fillAmount)
                {
                    _progress.fillAmount = sceneSwitcherEvent.Progress * 0.5f;
                }

                break;
            case SceneSwitcherEventType.AsyncComplete:
                // Coroutines cannot start on an inactive object, so the completion animation is
                // skipped when the bar is hidden.
                if (isActiveAndEnabled)
                {
                    StartCoroutine(FakeAnimation());
                }

                break;
            default:
                // Any other event subtype throws.
                throw new ArgumentOutOfRangeException();
        }
    }

    private IEnumerator FakeAnimation()
    {
        _progress.fillAmount = 0.5f;
        WaitForSecondsRealtime wait = new WaitForSecondsRealtime(0.1f);
        // Adds 0.08 every 0.1 s of real time, unaffected by time scale. Starting at 0.5, seven
        // steps reach 1.06, about 0.7 s.
        while (_progress.fillAmount < 1)
        {
            yield return wait;
            _progress.fillAmount += 0.08f;
        }

        gameObject.SetActive(false);
        _text.SetActive(true);
    }
}
