/*
 * Single-instance tooltip that shows a resource and its source, each as an icon with localized
 * text, placed near a UI or world target. The Init override hides it at startup, Show fills and
 * positions it, and Hide deactivates it.
 */
using Level;
using Playground.UI.LocalizationWindow;
using Belmera.Common.Localization;
using Belmera.UI;
using Belmera.Utils.Singleton;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ResourceTooltipMini : SceneSingleton<ResourceTooltipMini>
{
    [SerializeField] private UnityEngine.UI.Image headResourceImage;
    [SerializeField] private TextMeshProUGUI headResourceText;

    [SerializeField] private UnityEngine.UI.Image fromImage1;
    [SerializeField] private TextMeshProUGUI fromText1;

    public void Show(SpriteKeyPair resourcePair, SpriteKeyPair fromPair, Transform targetTransform)
    {
        InitDefaultValues(resourcePair, fromPair);

        InitGameObject(targetTransform);
    }

    /// <summary>
    /// Both texts are looked up through LocalizationManager by each pair's key, so the singleton
    /// must exist when Show is called.
    /// </summary>
    private void InitDefaultValues(SpriteKeyPair resourcePair, SpriteKeyPair fromPair)
    {
        headResourceImage.sprite = resourcePair.sprite;
        headResourceText.SetText(Belmera.Utils.Singleton.SceneSingleton<LocalizationManager>.Instance
            .GetString(resourcePair.localizationKey));

        fromImage1.sprite = fromPair.sprite;
        fromText1.SetText(
            Belmera.Utils.Singleton.SceneSingleton<LocalizationManager>.Instance.GetString(fromPair
                .localizationKey));
    }

    private void InitGameObject(Transform targetTransform)
    {
        gameObject.SetActive(true);

        // For a UI target the tooltip sits 150 units below the target's position: a target at
        // (400, 300) puts it at (400, 150). For a world object, the point one unit above it is
        // projected to screen coordinates with Camera.main.
        gameObject.transform.position = targetTransform is RectTransform
            ? targetTransform.position - Vector3.up * 150f
            : Camera.main.WorldToScreenPoint(targetTransform.position + Vector3.up);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
    protected override void Init()
    {
        gameObject.SetActive(false);
    }
}
