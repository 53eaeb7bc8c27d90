/*
 * Shows the active profile's MetaMoney as text. UpdateDisplay needs the _text set in OnEnable, and
 * MetaShop calls it after each purchase.
 */
using Profile;
using Belmera.Common.Profiles;
using Belmera.Utils.Singleton;
using UnityEngine;
using TMPro;

public class StarCount : MonoBehaviour
{
    private TextMeshProUGUI _text;

    private void OnEnable()
    {
        _text = GetComponent<TextMeshProUGUI>();
        UpdateDisplay();
    }

    public void UpdateDisplay()
    {
        var stars = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().MetaMoney;
        _text.text = $"{stars}";
    }
}
