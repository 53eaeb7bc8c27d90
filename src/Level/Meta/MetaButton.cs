/*
 * On each enable, the button becomes clickable only if the active profile's result for "Level 10"
 * is marked complete.
 */
using Profile;
using Belmera.Common.Profiles;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace Level.Meta
{
    public class MetaButton : MonoBehaviour
    {
        private void OnEnable()
        {
            GetComponent<Button>().interactable = SceneSingleton<ProfileManager>.Instance
                .GetActiveProfile<EmergencyCrewPlayerProfile>().GetLevelResult("Level 10").Complete;
        }
    }
}
