/*
 * Runs a one-time, five-step shop tutorial once "Level 10" is complete and the "ShopTut" flag is
 * absent. NextButton advances steps 1, 3 and 5. Step2 and Step4 advance only from steps 2 and 4
 * and only while the tutorial is active. Each step shows the localized text "meta_t" plus the step
 * number and only that step's arrow, and after step 5 the window and all arrows hide. The
 * sibling-index changes reorder the UI elements, which changes which of them draw on top.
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
    public class MetaShopTutorial : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI text;
        [SerializeField] private GameObject[] arrows;
        [SerializeField] private GameObject window;

        [SerializeField] private MetaMapTutorial tutorMap;

        // statically overridden because of layers in prefabs
        [SerializeField] private RectTransform rescuerTransform;
        [SerializeField] private RectTransform buyWindowTransform;
        [SerializeField] private RectTransform backButtonTransform;
        [SerializeField] private Button closeShopButton;

        /// <summary>
        /// Step 0 means the tutorial has not started, 1 to 5 are the steps, and values above 5 mean
        /// it has finished.
        /// </summary>
        private int _step;
        private bool _active;

        private void OnEnable()
        {
            // Hides the map tutorial every time the shop opens, whether or not this tutorial runs.
            tutorMap.Deactivate();

            if (SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().GetLevelResult("Level 10").Complete 
                && !ResourceMarket.HavePersistentResource("ShopTut", 1))
            {
                ResourceMarket.SavePersistentResource("ShopTut", 1);
                window.SetActive(true);
                _active = true;
                // Moves _step from 0 to 1, which shows the first text and arrow.
                NextStep();
                // Tops the meta money up to at least 300: 120 becomes 300, while 450 stays
                // unchanged.
                if (SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().MetaMoney < 300)
                {
                    SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().MetaMoney = 300;
                }
            }
        }

        // steps 1 -> 2, 3 -> 4, 5 -> finish
        public void NextButton()
        {
            if (_step == 1 || _step == 3 || _step == 5)
            {
                if (_step == 1)
                {
                    rescuerTransform.SetSiblingIndex(18);
                }

                if (_step == 3)
                {
                    // The close button stays disabled from step 4 until Step4 enables it again.
                    closeShopButton.interactable = false;
                    buyWindowTransform.SetSiblingIndex(19);
                }

                NextStep();
            }
        }

        // step 2 -> 3
        public void Step2()
        {
            if (_active && _step == 2)
            {
                NextStep();
            }
        }

        // step 4 -> 5
        public void Step4()
        {
            if (_active && _step == 4)
            {
                // Puts the rescuer and buy window back to lower sibling indices and moves the back
                // button to 20.
                rescuerTransform.SetSiblingIndex(16);
                buyWindowTransform.SetSiblingIndex(17);
                closeShopButton.interactable = true;
                backButtonTransform.SetSiblingIndex(20);

                NextStep();
            }
        }

        private void NextStep()
        {
            _step += 1;
            
            if (_step > 5)
            {
                window.SetActive(false);
                // Arrows 0 to 4 map to steps 1 to 5, so the array needs at least five entries.
                for (int i = 1; i <= 5; ++i)
                {
                    arrows[i - 1].SetActive(false);
                }
            }
            else
            {
                text.text = SceneSingleton<LocalizationManager>.Instance.GetString("meta_t" + _step);

                for (int i = 1; i <= 5; ++i)
                {
                    if (i != _step)
                        arrows[i - 1].SetActive(false);
                    else
                        arrows[i - 1].SetActive(true);
                }
            }
        }
    }
}
