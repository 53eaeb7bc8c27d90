/*
 * A window that copies the active profile's GameMode onto two toggles when shown. Apply writes the
 * chosen toggle back to GameMode and closes the window.
 */
using Profile;
using Belmera.Common.Profiles;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace Main
{
	public class Difficulty : Window
	{
		[SerializeField]
		private Toggle _easyTogggle;
		[SerializeField]
		private Toggle _normalTogggle;
		
		public override void Show()
		{
			base.Show();
			UpdateToggles();
		}

		/// <summary>
		/// A GameMode that matches neither value leaves both toggles off.
		/// </summary>
		private void UpdateToggles()
		{
			EmergencyCrewPlayerProfile playerProfile = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>();
			_easyTogggle.isOn = playerProfile.GameMode == (int)ProjectConstant.Difficulty.Easy;
			_normalTogggle.isOn = playerProfile.GameMode == (int)ProjectConstant.Difficulty.Normal;
		}

		/// <summary>
		/// Easy wins if both toggles are on; if neither is on, GameMode is left unchanged and the
		/// window still closes.
		/// </summary>
		public void Apply()
		{
			if (_easyTogggle.isOn)
			{
				SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().GameMode = (int)ProjectConstant.Difficulty.Easy;
			}
			else if(_normalTogggle.isOn)
			{
				SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().GameMode = (int)ProjectConstant.Difficulty.Normal;
			}
			Close();
		}
	}
}
