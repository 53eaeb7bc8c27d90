/*
 * Slides an achievement popup in from the left and back out each time AchievementCounter reports a
 * new achievement. Start subscribes to that static event, which OnDestroy removes, and sets an
 * optional localized title. Each notification swaps the icon and restarts the show-hold-hide
 * sequence.
 */
using Belmera.Utils.Singleton;
using Playground.UI.LocalizationWindow;
using Belmera.Common.Localization;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AchievementPopupWindow : MonoBehaviour
{
    [SerializeField, Range(0.1f, 3)] private float delay = 1f;

    [Header("Ключ локализации")][SerializeField]private string msgKey;
    [SerializeField] private Image icon;
    [SerializeField] private TextMeshProUGUI title;

    [SerializeField] private Sprite[] sprites;

    private RectTransform rectTransform;
    [SerializeField] private float speed;

    void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        AchievementCounter.AchievementCompleteHandler += OnAchievementCompleted;

        if (!string.IsNullOrEmpty(msgKey))
        {
            title.SetText(SceneSingleton<LocalizationManager>.Instance.GetString(msgKey));
        }
    }

    private void OnAchievementCompleted(Achievements obj)
    {
        // Sprites are ordered by enum value starting at 1: value 1 uses sprites[0], so the array
        // needs an entry for every value from 1 upward.
        icon.sprite = sprites[(int)obj - 1];
        // Stops any slide or hold in progress, including a Hide started by Show, so a second
        // achievement restarts the sequence from the current position.
        StopAllCoroutines();
        StartCoroutine(Show());
    }

    private void OnDestroy()
    {
        AchievementCounter.AchievementCompleteHandler -= OnAchievementCompleted;
    }

    private IEnumerator Show()
    {
        // Moves right at speed units per scaled second until x reaches -5; with speed 500,
        // starting at -500 takes about one second.
        while (rectTransform.anchoredPosition.x < -5)
        {
            rectTransform.anchoredPosition += Vector2.right * speed * Time.deltaTime;
            yield return null;
        }

        // The hold uses real time, while both slides use scaled time.
        yield return new WaitForSecondsRealtime(delay);
        StartCoroutine(Hide());
    }

    private IEnumerator Hide()
    {
        while (rectTransform.anchoredPosition.x > -500)
        {
            rectTransform.anchoredPosition -= Vector2.right * speed * Time.deltaTime;
            yield return null;
        }
    }
}
