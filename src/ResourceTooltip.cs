/*
 * Scene-singleton tooltip that starts hidden, fills a header and a first source line from sprite
 * and localization-key pairs, then activates and moves itself next to a target. One Show overload
 * fills a second source line; the other hides that line and shows three conversion lines instead.
 * Hide deactivates it.
 */
using Level;
using Belmera.Common.Localization;
using Belmera.Game.Resources;
using Belmera.Utils.Singleton;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ResourceTooltip : SceneSingleton<ResourceTooltip>
{
    [SerializeField]
    private Image headResourceImage;
    [SerializeField]
    private TextMeshProUGUI headResourceText;
    
    [SerializeField]
    private Image fromImage1;
    [SerializeField]
    private TextMeshProUGUI fromText1;
    [SerializeField]
    private GameObject secondLine;
    [SerializeField]
    private Image fromImage2;
    [SerializeField]
    private TextMeshProUGUI fromText2;

    [SerializeField]
    private GameObject secondMultiLine;
    [SerializeField]
    private string levelLocalizationKey;
    
    [SerializeField]
    private TextMeshProUGUI convertText1;
    [SerializeField]
    private TextMeshProUGUI convertText2;
    [SerializeField]
    private TextMeshProUGUI convertText3;
    
    protected override void Init()
    {
        gameObject.SetActive(false);
    }

    public void Show(SpriteKeyPair resourcePair, SpriteKeyPair fromPair1, SpriteKeyPair fromPair2, Transform targetTransform)
    {
        secondLine.SetActive(true);
        // The two bottom sections exclude each other; each Show turns one on and the other off.
        secondMultiLine.SetActive(false);
        InitDefaultValues(resourcePair, fromPair1);
        
        fromImage2.sprite = fromPair2.sprite;
        fromText2.SetText(SceneSingleton<LocalizationManager>.Instance.GetString(fromPair2.localizationKey));
        InitGameObject(targetTransform);
    }

    public void Show(SpriteKeyPair resourcePair, SpriteKeyPair fromPair1, Resource fromResource, Resource toResource, Transform targetTransform)
    {
        secondLine.SetActive(false);
        secondMultiLine.SetActive(true);
        
        InitDefaultValues(resourcePair, fromPair1);
        // Each line pairs a count with the text for levelLocalizationKey and shows a fixed 5 to 1
        // rate: 1, 2 and 3 give 5, 10 and 15 of fromResource for 1, 2 and 3 of toResource, drawn
        // as TextMeshPro sprite tags named after each resource.
        convertText1.SetText("1 " + SceneSingleton<LocalizationManager>.Instance.GetString(levelLocalizationKey) +
                             ":  5 <sprite=\"" + fromResource.name + "\" index=0>" + " -> " + "1 <sprite=\"" + toResource.name +
                             "\" index=0>");
        convertText2.SetText("2 " + SceneSingleton<LocalizationManager>.Instance.GetString(levelLocalizationKey) +
                             ": 10 <sprite=\"" + fromResource.name + "\" index=0>" + " -> " + "2 <sprite=\"" + toResource.name +
                             "\" index=0>");
        convertText3.SetText("3 " + SceneSingleton<LocalizationManager>.Instance.GetString(levelLocalizationKey) +
                             ": 15 <sprite=\"" + fromResource.name + "\" index=0>" + " -> " + "3 <sprite=\"" + toResource.name +
                             "\" index=0>");
        InitGameObject(targetTransform);
    }

    private void InitDefaultValues(SpriteKeyPair resourcePair, SpriteKeyPair fromPair)
    {
        headResourceImage.sprite = resourcePair.sprite;
        headResourceText.SetText(SceneSingleton<LocalizationManager>.Instance.GetString(resourcePair.localizationKey));
        
        fromImage1.sprite = fromPair.sprite;
        fromText1.SetText(SceneSingleton<LocalizationManager>.Instance.GetString(fromPair.localizationKey));
    }

    private void InitGameObject(Transform targetTransform)
    {
        gameObject.SetActive(true);
        // UI targets (RectTransform) place the tooltip 240 units below them, so a target at (500,
        // 800) gives (500, 560); other targets are lifted one world unit and converted to screen
        // coordinates with Camera.main.
        gameObject.transform.position = targetTransform is RectTransform ? targetTransform.position - Vector3.up * 240 : Camera.main.WorldToScreenPoint(targetTransform.position + Vector3.up);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
