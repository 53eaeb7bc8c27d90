/*
 * On enable, shows the window and arrow the first time "Level 10" is complete and the "MapTut"
 * flag is absent, and saves the flag first. Deactivate hides both; MetaShopTutorial calls it
 * whenever the shop opens.
 */
using Profile;
using Belmera.Common.Localization;
using Belmera.Common.Profiles;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Map
{
    public class MetaMapTutorial : MonoBehaviour
    {
        [SerializeField] private GameObject window;
        [SerializeField] private GameObject arrow;

        private void OnEnable()
        {
            if (SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().GetLevelResult("Level 10").Complete && !ResourceMarket.HavePersistentResource("MapTut", 1))
            {
                ResourceMarket.SavePersistentResource("MapTut", 1);
                window.SetActive(true);
                arrow.SetActive(true);
            }
        }

        public void Deactivate()
        {
            window.SetActive(false);
            arrow.SetActive(false);
        }
    }
}
