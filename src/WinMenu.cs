using Belmera.Common.SceneManagement;
using Belmera.Utils.Singleton;
using Level;
using UnityEngine;

/// <summary>
/// The level-won window: the stars the finished level earned and a way back to the map.
/// </summary>
public class WinMenu : Window
{
    [SerializeField] private GameObject[] _stars;

    private int _starsCount;

    // Window has the OnEnable and OnDestroy messages; the handler is held from Awake to OnDisable.
    private void Awake()
    {
        EmergencyCrewLevel.LevelCompletedHandler += OnLevelCompleted;
    }

    private void OnDisable()
    {
        EmergencyCrewLevel.LevelCompletedHandler -= OnLevelCompleted;
    }

    private void OnLevelCompleted(int starsCount)
    {
        _starsCount = starsCount;
    }

    public override void Show()
    {
        for (int i = 0; i < _stars.Length; i++)
        {
            _stars[i].SetActive(i < _starsCount);
        }

        base.Show();
    }

    public void ToMap()
    {
        SceneSingleton<SceneSwitcher>.Instance.SwitchScene("Map");
    }
}
