/*
 * Options window that snapshots the active profile's audio, fullscreen, cursor and tutorial
 * settings when shown. Each control then writes its change straight into the profile, re-sets the
 * active profile and applies the change at once. Discard restores the snapshot and closes. Closing
 * raises TutorialChangeHandler when the stored tutorial flag differs from the snapshot.
 */
using GameCursor;
using Profile;
using Belmera.Common.Audio;
using Belmera.Common.Profiles;
using Belmera.Utils.Singleton;
using System;
using UnityEngine;
using UnityEngine.UI;

public class Options : Window
{
    [SerializeField]
    private Window _tutorConfirmationsWindow;

    [SerializeField]
    private Slider _soundSlider;

    [SerializeField]
    private Slider _musicSlider;

    [SerializeField]
    private Toggle _fullscreenToggle;

    [SerializeField]
    private Toggle _tutorialToggle;

    [SerializeField]
    private Toggle _cursorToggle;

    /// <summary>
    /// The _initial fields hold the values captured in Show. Discard restores them, and Close and
    /// CloseWithEnabledTutor compare against them.
    /// </summary>
    private bool _initialFullscreen;

    public static Action<bool> TutorialChangeHandler;

    private bool _initialTutorial;

    private bool _initialCursor;

    private float _initialSound;

    private float _initialMusic;

    public override void Show()
    {
        base.Show();

        EmergencyCrewPlayerProfile profile = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>();

        _initialMusic = profile.MusicVolume;
        _initialSound = profile.SoundVolume;
        _initialFullscreen = profile.Fullscreen;
        _initialCursor = profile.SystemCursor;
        // The tutorial flag is stored as a persistent resource count, 1 for on and 0 for off, and
        // any value above float.Epsilon counts as on.
        _initialTutorial = profile.GetPersistentResourceCount("tutorial") > float.Epsilon;

        _soundSlider.value = _initialSound;
        _musicSlider.value = _initialMusic;

        _fullscreenToggle.isOn = _initialFullscreen;
        _tutorialToggle.isOn = _initialTutorial;

        // The cursor toggle is inverted: a toggle that is on means SystemCursor is false.
        _cursorToggle.isOn = !_initialCursor;
    }

    public void OnSoundChange(float value)
    {
        SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().SoundVolume = value;
        // Each handler re-sets the active profile by its own player name after changing it, and
        // every setting change goes through this step.
        SceneSingleton<ProfileManager>.Instance.SetActiveProfile<EmergencyCrewPlayerProfile>(SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().PlayerName);
        SceneSingleton<AudioManager>.Instance.SetSoundVolume(value);
    }

    public void OnMusicChange(float value)
    {
        SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().MusicVolume = value;
        SceneSingleton<ProfileManager>.Instance.SetActiveProfile<EmergencyCrewPlayerProfile>(SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().PlayerName);
        SceneSingleton<AudioManager>.Instance.SetMusicVolume(value);
    }

    public void OnFullscreenChange()
    {
        SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().Fullscreen = _fullscreenToggle.isOn;
        SceneSingleton<ProfileManager>.Instance.SetActiveProfile<EmergencyCrewPlayerProfile>(SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().PlayerName);
        SceneSingleton<ScreensizeManager>.Instance.CheckScreenSize();
    }

    public void OnTutorialChange()
    {
        SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().SavePersistentResourceCount("tutorial", _tutorialToggle.isOn ? 1 : 0);
        SceneSingleton<ProfileManager>.Instance.SetActiveProfile<EmergencyCrewPlayerProfile>(SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().PlayerName);
    }

    public void OnCursorChange()
    {
        // Stored inverted, to match the way Show fills the toggle.
        SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().SystemCursor = !_cursorToggle.isOn;
        SceneSingleton<ProfileManager>.Instance.SetActiveProfile<EmergencyCrewPlayerProfile>(SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().PlayerName);
        SceneSingleton<CursorManager>.Instance.UpdateSystemCursor();
    }

    public void Discard()
    {
        EmergencyCrewPlayerProfile profile = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>();

        profile.SoundVolume = _initialSound;
        profile.MusicVolume = _initialMusic;
        profile.SystemCursor = _initialCursor;
        // The tutorial count is written back directly, with no change event raised here.
        profile.SavePersistentResourceCount("tutorial", _initialTutorial ? 1 : 0);

        SceneSingleton<AudioManager>.Instance.SetSoundVolume(_initialSound);
        SceneSingleton<AudioManager>.Instance.SetMusicVolume(_initialMusic);
        SceneSingleton<CursorManager>.Instance.UpdateSystemCursor();

        // Fullscreen is re-applied only when it differs, so CheckScreenSize is not called
        // needlessly.
        if (_initialFullscreen != SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().Fullscreen)
        {
            SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().Fullscreen = _initialFullscreen;
            SceneSingleton<ScreensizeManager>.Instance.CheckScreenSize();
        }

        SceneSingleton<ProfileManager>.Instance.SetActiveProfile<EmergencyCrewPlayerProfile>(SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().PlayerName);

        // By now the stored tutorial flag equals the snapshot, so Close raises no
        // TutorialChangeHandler after a discard.
        Close();
    }

    public void CloseWithEnabledTutor()
    {
        // Turning the tutorial on, when it started off, opens the confirmation window first if one
        // is assigned. In every other case the window simply closes.
        if (!_initialTutorial && _tutorialToggle.isOn && _tutorConfirmationsWindow != null)
        {
            _tutorConfirmationsWindow.Show();
        }
        else
        {
            Close();
        }
    }

    public override void Close()
    {
        EmergencyCrewPlayerProfile profile = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>();

        // The stored flag is compared with the snapshot, but the toggle's current state is what
        // gets passed to listeners.
        if (_initialTutorial != profile.GetPersistentResourceCount("tutorial") > float.Epsilon)
        {
            TutorialChangeHandler?.Invoke(_tutorialToggle.isOn);
        }

        base.Close();
    }
}
