using Belmera.Utils.Singleton;
using UnityEngine;

/// <summary>
/// The dimming panel behind windows, the briefing and dialogs. The panel is a separate object so
/// that this singleton stays awake while it is hidden.
/// </summary>
public class BlackRect : SceneSingleton<BlackRect>
{
    [SerializeField] private GameObject _rect;

    public void Show()
    {
        _rect.SetActive(true);
    }

    public void Hide()
    {
        _rect.SetActive(false);
    }
}
