using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// At the end of a level shows each achievement completed in it for a while (icon and
/// description, as AchievementPopupWindow and AchievementCounter.Dictionary give them), then the
/// win menu, which shows the stars the level earned.
/// </summary>
public class AchievementWindowsController : MonoBehaviour
{
    [SerializeField] private GameObject _window;
    [SerializeField] private Image _icon;
    [SerializeField] private TextMeshProUGUI _description;
    [SerializeField] private Sprite[] _sprites;
    [SerializeField] private WinMenu _winMenu;
    [SerializeField] private float _delay = 2f;

    public void ShowAchievements(Queue<string> keys, int starsCount)
    {
        StartCoroutine(ShowInTurn(keys));
    }

    private IEnumerator ShowInTurn(Queue<string> keys)
    {
        while (keys.Count > 0)
        {
            Achievements achievement = Enum.Parse<Achievements>(keys.Dequeue());
            _icon.sprite = _sprites[(int)achievement - 1];
            _description.SetText(AchievementCounter.Dictionary[achievement]);
            _window.SetActive(true);
            yield return new WaitForSecondsRealtime(_delay);
        }

        _window.SetActive(false);
        _winMenu.Show();
    }
}
