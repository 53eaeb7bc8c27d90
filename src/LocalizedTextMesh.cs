/*
 * Sets the sibling TextMeshPro text from a localization key each time the component is enabled, or
 * on request in the editor.
 */
using Belmera.Common.Localization;
using Belmera.Utils.Singleton;
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TextMeshProUGUI))]
public class LocalizedTextMesh : MonoBehaviour
{
    [SerializeField]
    [LocalizationKey]
    private string _localizationKey;

    private void UpdateText()
    {
        TextMeshProUGUI text = gameObject.GetComponent<TextMeshProUGUI>();

        // An empty or null key clears the text instead of looking it up.
        if (string.IsNullOrEmpty(_localizationKey))
        {
            text.text = "";
            return;
        }    

        // Outside play mode the scene singleton is not used, and the editor lookup reads the
        // string instead.
        string localizedString = Application.isPlaying ? SceneSingleton<LocalizationManager>.Instance.GetString(_localizationKey) : LocalizationManager.GetStringInEditor(_localizationKey);

        if (localizedString != "")
        {
            text.text = localizedString;
            if (text.text != null)
                text.text = text.text.Replace("\\n", "\n");

        }
        else
        {
            text.text = "";
        }
    }

    private void OnEnable()
    {
        UpdateText();
    }

    public void UpdateTextInEditor()
    {
        UpdateText();
    }
}
