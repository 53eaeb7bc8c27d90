/*
 * Shop button for one upgrade line: it shows the sprite for the line's saved level and, when
 * clicked, chooses which tier MetaShop displays. The line index is the int value of type divided
 * by 3, used as an index into MetaShop.ResNames, and type, type1 and type2 are the line's three
 * tiers. OnEnable reads the level and caches the image; ShowActiveSprite does the same again after
 * a purchase.
 */
using UnityEngine;
using UnityEngine.UI;
using Belmera.Game.Resources;

public class MetaItem : MonoBehaviour
{
    public MetaItemType type;
    public MetaItemType type1;
    public MetaItemType type2;
    
    private Image _image;
    private int _upgradeLevel;
    [SerializeField] private Sprite[] _sprites;
   [SerializeField] private Sprite[] _outlineSprites;
    [SerializeField] private Sprite _state0;
    [SerializeField] private Sprite _state0outline;
    [SerializeField] private Map.MetaShopTutorial tutor;

    [SerializeField] private Button _button;

    private void Awake()
    {
        _button = GetComponent<Button>();
    }

    private void OnEnable()
    {
        _image = GetComponent<Image>();
        _upgradeLevel = ResourceMarket.GetPersistentResource(MetaShop.ResNames[(int) type / 3]);
        // Level n uses sprite n−1, and level 0 uses the separate state-0 sprites; for example,
        // level 3 uses index 2.
        _image.sprite = _upgradeLevel > 0 ? _sprites[_upgradeLevel - 1] : _state0;
        var spriteState = _button.spriteState;
        spriteState.highlightedSprite = _upgradeLevel > 0 ? _outlineSprites[_upgradeLevel - 1] : _state0outline;
        _button.spriteState = spriteState;
    }

    public void OnClick()
    {
        if (tutor)
            tutor.Step2();
        switch (_upgradeLevel)
        {
            case 0:
                MetaShop.Instance.CurrentType = type;
                break;
            case 1:
                MetaShop.Instance.CurrentType = type1;
                break;
            case 2:
                MetaShop.Instance.CurrentType = type2;
                break;
            // A fully bought line keeps showing its last tier.
            case 3:
                MetaShop.Instance.CurrentType = type2;
                break;
        }
    }

    public void ShowActiveSprite()
    {
        _upgradeLevel = ResourceMarket.GetPersistentResource(MetaShop.ResNames[(int) type / 3]);
        if (_upgradeLevel == 0)
        {
            _image.sprite = _state0;
            var spriteState = _button.spriteState;
            spriteState.highlightedSprite = _state0outline;
            _button.spriteState = spriteState;
        }

        if (_upgradeLevel > 0)
        {
            // Levels above 3 are held at index 2. _image is set in OnEnable, so this method must
            // run after it.
            _image.sprite = _upgradeLevel > 2 ? _sprites[2] : _sprites[_upgradeLevel - 1];
            var spriteState = _button.spriteState;
            spriteState.highlightedSprite = _upgradeLevel > 2 ? _outlineSprites[2] : _outlineSprites[_upgradeLevel - 1];
            _button.spriteState = spriteState;
        }
    }
}
