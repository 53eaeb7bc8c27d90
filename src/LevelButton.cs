/*
 * Drives a level-select button. It shows the level number taken from the scene name, shows a star
 * sprite for the saved result of a completed level, and keeps a single selection across all
 * buttons through a static event. It also moves a shared hover selector onto the button when the
 * pointer enters an active button.
 */
using Map;
using Belmera.Common.Profiles;
using Belmera.Core;
using Belmera.Utils.Singleton;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LevelButton : LevelCheck, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private string _levelScene;

    [SerializeField]
    private Image starsImage;

    [SerializeField]
    private Sprite _stars0Sprite;

    [SerializeField]
    private Sprite _stars1Sprite;

    [SerializeField]
    private Sprite _stars2Sprite;

    [SerializeField]
    private Sprite _stars3Sprite;

    [SerializeField]
    private Sprite _complitedSprite;

    [SerializeField]
    private Sprite _selectedSprite;

    [SerializeField]
    private GameObject selector;

    private bool _isSelected;

    private Image _image;

    /// <summary>
    /// Static, so it is shared by every LevelButton: selecting one button notifies all subscribed
    /// buttons.
    /// </summary>
    private static Action<LevelButton> SelectHandler;

    public string LevelScene => _levelScene;

    public bool IsSelected
    {
        get => _isSelected;
        // The handler is invoked before _isSelected becomes true. OnSelected skips the sender
        // through the button != this check, so the sender is not deselected.
        set
        {
            if (_isSelected != value)
            {
                if (value)
                {
                    _image.sprite = _selectedSprite;
                    SelectHandler?.Invoke(this);
                }
                else
                {
                    _image.sprite = _complitedSprite;
                }
                _isSelected = value;
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();
        _image = GetComponent<Image>();
        // Each button subscribes in Awake and unsubscribes in OnDestroy, so destroyed buttons drop
        // out of the static event.
        SelectHandler += OnSelected;
    }

    private void OnSelected(LevelButton button)
    {
        // Only the other buttons that are currently selected switch back to the completed sprite.
        if (button != this && IsSelected)
        {
            IsSelected = false;
        }
    }

    public void Select()
    {
        IsSelected = true;
    }

    protected override void OnLevelUnlock(LevelUnlockEvent levelUnlockEvent = null)
    {
        // With "Level 12", a space is present, so the separator is ' '. LastIndexOf gives 5, and
        // Remove(0, 6) leaves "12". When neither separator is found, LastIndexOf returns -1, and
        // the whole name is kept.
        char separator = _levelScene.IndexOf(" ") != -1 ? ' ' : '_';
        string buttonNum = _levelScene.Remove(0, _levelScene.LastIndexOf(separator) + 1);
        GetComponentInChildren<TextMeshProUGUI>().SetText(buttonNum);

        // The label is set even on inactive buttons. Unlock, interactability and stars are handled
        // only when the button is active and enabled.
        if (!isActiveAndEnabled)
        {
            return;
        }

        base.OnLevelUnlock(levelUnlockEvent);

        if (ActiveAfterLevel == _levelScene)
        {
            Button.interactable = true;
        }

        Profile.LevelResult levelResult = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<Profile.EmergencyCrewPlayerProfile>().GetLevelResult(_levelScene);

        // Stars are hidden first, so an incomplete level shows no stars.
        starsImage.gameObject.SetActive(false);

        if (!levelResult.Complete)
        {
            return;
        }

        starsImage.gameObject.SetActive(true);
        _image.sprite = _complitedSprite;      

        // The sprite goes by StarsCount: 3 or more gives three stars, 2 gives two, 1 gives one,
        // and 0 or less gives the zero-star sprite.
        if (levelResult.StarsCount > 2)
        {
            starsImage.sprite = _stars3Sprite;
        }
        else if (levelResult.StarsCount > 1)
        {
            starsImage.sprite = _stars2Sprite;
        }
        else if (levelResult.StarsCount > 0)
        {
            starsImage.sprite = _stars1Sprite;
        }
        else
        {
            starsImage.sprite = _stars0Sprite;
        }        
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        SelectHandler -= OnSelected;
    }

    private void OnClick()
    {
        if (!Active)
        {
            return;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!Active)
        {
            return;
        }

        // The selector is a single object that is moved to this button's position rather than one
        // per button.
        selector.SetActive(true);
        selector.transform.position = transform.position;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        selector.SetActive(false);
    }
}
