/*
 * Fills in and opens the level briefing window half a second after the scene starts, using the
 * current level's config. Closing it credits one unit of a configured resource to the level and
 * raises a static close event before the base window closes.
 */
using Level;
using Belmera.Common.Localization;
using Belmera.Game.Level;
using Belmera.Game.Resources;
using Belmera.Utils.Singleton;
using System;
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Briefing : Window
{
    [SerializeField]
    private TextMeshProUGUI title;

    [SerializeField]
    private BriefingGoal[] goals;

    [SerializeField]
    private Image levelImage;

    [SerializeField]
    private Sprite[] levelSprites;

    [SerializeField]
    private Resource briefingResource;

    public static Action BriefingCloseHandler;

    /// <summary>
    /// Runs as a coroutine. The wait uses real time, so it still elapses while the time scale is
    /// zero.
    /// </summary>
    private IEnumerator Start()
    {
        yield return new WaitForSecondsRealtime(0.5f);

        EmergencyCrewLevelConfig levelConfig = SceneSingleton<Belmera.Game.Level.Level>.Instance.LevelConfig as EmergencyCrewLevelConfig;

        LevelCondition[] conditions = levelConfig.WinConditions.ToArray();

        // Win conditions map to goal rows by position: condition 0 goes to goals[0], and so on.
        for (int i = 0; i < conditions.Length; i++)
        {
            goals[i].Show(conditions[i]);
        }

        title.SetText(SceneSingleton<LocalizationManager>.Instance.GetString("level") + " " + levelConfig.LevelNum);

        try
        {
            levelImage.sprite = levelSprites[(int)levelConfig.Setting];
        } catch
        {
            Debug.LogError("Level sprite is null");
        }

        Show();

        SceneSingleton<BlackRect>.Instance.Show();
    }

    public override void Close()
    {
        ResourceValue resourceValue = new()
        {
            Resource = briefingResource,
            Count = 1
        };

        // The resource and the static event are raised before base.Close, so listeners run while
        // the window is still open.
        SceneSingleton<Belmera.Game.Level.Level>.Instance.ModifyResourceCount(resourceValue);

        BriefingCloseHandler?.Invoke();

        base.Close();
    }
}
