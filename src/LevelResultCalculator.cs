/*
 * Computes the star rating for the level that just ended from its elapsed time and the config's
 * thresholds. It then marks the active scene's saved result as complete, adds only newly earned
 * stars to the profile total, and re-sets the active profile by its own name.
 */
using Level;
using Profile;
using Belmera.Common.Profiles;
using Belmera.Utils.Singleton;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelResultCalculator
{
    public static int CalculateStarsCount()
    {
        EmergencyCrewLevelConfig levelConfig = (EmergencyCrewLevelConfig)SceneSingleton<Belmera.Game.Level.Level>.Instance.LevelConfig;
        EmergencyCrewPlayerProfile profile = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>();

        // In Decentralized mode the time is treated as maximal, and the count is forced back to 3
        // below, so that mode always yields three stars.
        float levelTime = profile.GameMode == GameMode.Decentralized ? float.MaxValue : SceneSingleton<Belmera.Game.Level.Level>.Instance.CurrentLevelTime;

        // Each threshold exceeded costs a star. With thresholds 60, 90 and 120 and a time of 100,
        // the first two checks pass and the result is 1.
        int starsCount = 3;
        if (levelTime > levelConfig.ThreeStarsTime)
        {
            starsCount--;
        }
        if (levelTime > levelConfig.TwoStarsTime)
        {
            starsCount--;
        }
        if (levelTime > levelConfig.OneStarTime)
        {
            starsCount--;
        }
        if (profile.GameMode == GameMode.Decentralized)
        {
            starsCount = 3;
        }

        LevelResult previousResult = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().GetLevelResult(SceneManager.GetActiveScene().name);
        previousResult.Chapter = levelConfig.Chapter;
        previousResult.Complete = true;

        // The total is raised before StarsCount is updated, because the difference needs the old
        // value. For example, a previous 1 and a new 3 add 2, while a worse replay adds 0.
        SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().Stars += Math.Max(starsCount - previousResult.StarsCount, 0);
        // The saved star count only ever rises.
        if (previousResult.StarsCount < starsCount)
        {
            previousResult.StarsCount = starsCount;
        }

        SceneSingleton<ProfileManager>.Instance.SetActiveProfile<EmergencyCrewPlayerProfile>(SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().PlayerName);

        return starsCount;
    }
}
