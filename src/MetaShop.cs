/*
 * Upgrade shop window. Each MetaItemType's int value splits into a line (value / 3), which indexes
 * ResNames, _positions and _titles, and a tier (value % 3). _prices is indexed by the full value.
 * Setting CurrentType fills the window for one tier, and BuyUpgrade charges MetaMoney, saves the
 * line's new level and moves on to the next tier.
 */
using UnityEngine;
using TMPro;
using Belmera.Common.Localization;
using Belmera.Common.Profiles;
using Belmera.Utils.Singleton;
using Profile;
using UnityEngine.UI;

public class MetaShop : MonoBehaviour
{
    /// <summary>
    /// Set in OnEnable; MetaItem reaches the shop through this field.
    /// </summary>
    public static MetaShop Instance;

    [SerializeField] private StarCount _starCount;
    [SerializeField] private Transform _window;
    [SerializeField] private Transform[] _positions;
    [SerializeField] private string[] _titles; 
    [SerializeField] private TextMeshProUGUI _title;
    [SerializeField] private TextMeshProUGUI _name;
    [SerializeField] private TextMeshProUGUI _desc;
    [SerializeField] private TextMeshProUGUI _price;
    [SerializeField] private int[] _prices;
    [SerializeField] private Button _button;
    [SerializeField] private MetaItem[] _items;
    [SerializeField] private Map.MetaShopTutorial tutor;
    public static string[] ResNames =
    {
        "MetaMedic",
        "MetaDog",
        "MetaRescuer",
        "MetaFireman",
        "MetaPoliceman",
        "MetaDozer",
        "MetaHeli",
        "MetaSign",
        "MetaShip",
        "MetaTruck",
        "MetaRanger"
    };
    private MetaItemType _currentType;
    public MetaItemType CurrentType
    {
        set 
        {
            _name.text = SceneSingleton<LocalizationManager>.Instance.GetString(value + "_NAME");
            _desc.text = SceneSingleton<LocalizationManager>.Instance.GetString(value + "_DESC");
            _window.position = _positions[(int)value / 3].position;
            _title.text = SceneSingleton<LocalizationManager>.Instance.GetString(_titles[(int)value / 3] + "_TITLE");
            _price.text = $"{SceneSingleton<LocalizationManager>.Instance.GetString("META_PRICE")}: {_prices[(int) value]}";
            // The balance check is made here, through the button's interactable state; BuyUpgrade
            // does not repeat it.
            _button.interactable = _prices[(int) value] <=
                                   SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>()
                                       .MetaMoney;
            _button.gameObject.SetActive(ResourceMarket.GetPersistentResource(ResNames[(int) value / 3]) == (int) value % 3);
            _price.gameObject.SetActive(ResourceMarket.GetPersistentResource(ResNames[(int) value / 3]) == (int) value % 3);
            _currentType = value;
        }
    }

    private void OnEnable()
    {
        Instance = this;
        // Each enable converts stars into MetaMoney at 100 per star and sets Stars to zero, so
        // each star is counted only once.
        SceneSingleton<ProfileManager>.Instance
            .GetActiveProfile<EmergencyCrewPlayerProfile>().MetaMoney +=
            SceneSingleton<ProfileManager>.Instance
                .GetActiveProfile<EmergencyCrewPlayerProfile>().Stars * 100;
        SceneSingleton<ProfileManager>.Instance
                .GetActiveProfile<EmergencyCrewPlayerProfile>().Stars = 0;
    }

    public void BuyUpgrade()
    {
        tutor.Step4();
        var price = _prices[(int) _currentType];
        var resName = ResNames[(int) _currentType / 3];
        
        SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().MetaMoney -= price;
        // Saves tier + 1 as the line's level; for example, buying tier 1 stores 2.
        ResourceMarket.SavePersistentResource(resName, (int)_currentType % 3 + 1);
        
        _starCount.UpdateDisplay();

        foreach (var item in _items)
        {
            if (item.type == _currentType || item.type1 == _currentType || item.type2 == _currentType)
            {
                item.ShowActiveSprite();
            }
        }

        // Moves to the next tier, or stays on tier 2. There the saved level of 3 no longer
        // matches, so the buy button is hidden.
        CurrentType = (MetaItemType) ((int) _currentType % 3 == 2 ? (int) _currentType : (int) _currentType + 1);

    }

    public void MoveWindow()
    {
        // Shifts the window 5000 units to the right; the next CurrentType set puts it back at a
        // line position.
        _window.position += Vector3.right * 5000;
    }
}
