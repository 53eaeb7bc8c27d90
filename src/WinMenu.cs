using Belmera.Common.SceneManagement;
using Belmera.Utils.Singleton;
using UnityEngine;

/// <summary>
/// The level-won window: the stars earned and a way back to the map.
/// </summary>
public class WinMenu : Window
{
    [SerializeField] private GameObject[] _stars;

    public void Show(int starsCount)
    {
        for (int i = 0; i < _stars.Length; i++)
        {
            _stars[i].SetActive(i < starsCount);
        }

        Show();
    }

    public void ToMap()
    {
        SceneSingleton<SceneSwitcher>.Instance.SwitchScene("Map");
    }
}
