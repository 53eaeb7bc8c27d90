/*
 * In level "13" only, hides this object while the tutorial is on and shows it again on a tutorial
 * change once the tutorial is off.
 */
using Level;
using Level.Tutorial;
using Belmera.Common.Events;
using Belmera.Utils.Singleton;
using UnityEngine;

public class ThereIsStill:MonoBehaviour
{
    private void Start()
    {
        // LevelNum is compared as a string; in other levels the object keeps its state and never
        // subscribes.
        if((SceneSingleton<Belmera.Game.Level.Level>.Instance.LevelConfig as EmergencyCrewLevelConfig).LevelNum !="13")
            return;
        if (SceneSingleton<TutorialUI>.Instance.IsOn)
        {
            gameObject.SetActive(false);
            SceneSingleton<EventManager>.Instance.AddEventListener<TutorialChangeEvent>(OnTutorialChange);
        }
    }

    private void OnTutorialChange(TutorialChangeEvent tutorialChangeEvent)
    {
        if (!SceneSingleton<TutorialUI>.Instance.IsOn)
        {
            gameObject.SetActive(true);
        }
    }

    private void OnDestroy()
    {
        SceneSingleton<EventManager>.Instance?.RemoveEventListener<TutorialChangeEvent>(OnTutorialChange);
    }
}
