/*
 * Writes one level goal into a text label, adding a progress counter when more than one unit is
 * needed, and then activates the goal's game object.
 */
using Belmera.Common.Localization;
using Belmera.Utils.Singleton;
using TMPro;
using UnityEngine;

public class BriefingGoal : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI text;

    public void Show(Belmera.Game.Level.LevelCondition levelCondition)
    {
        string localizedText;
        Level.LevelGoal goal = (Level.LevelGoal)levelCondition;
        // A needed count of 5 with 2 done gives the localized description followed by "(2 / 5)".
        // Non-breaking spaces keep the counter on one line.
        if (levelCondition.NeededCount > 1)
        {
            localizedText = $"{SceneSingleton<LocalizationManager>.Instance.GetString(goal.GoalDescription)} ({levelCondition.CurrentCount}\u00A0/\u00A0{levelCondition.NeededCount})";
        }
        else
        {
            localizedText = SceneSingleton<LocalizationManager>.Instance.GetString(goal.GoalDescription);
        }
        text.SetText(localizedText);
        gameObject.SetActive(true);
    }
}
