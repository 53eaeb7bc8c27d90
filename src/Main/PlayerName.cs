/*
 * Writes the active profile's player name into a text label at Start; other code can call
 * UpdatePlayerName again to refresh the label.
 */
using Profile;
using Belmera.Common.Profiles;
using Belmera.Utils.Singleton;
using TMPro;
using UnityEngine;

namespace Main
{
	/// <summary>
	/// Shows the active profile's player name.
	/// </summary>
	public class PlayerName : SceneSingleton<PlayerName>
	{
		[SerializeField]
		private TextMeshProUGUI _text;

		private void Start()
		{
			UpdatePlayerName();
		}

		public void UpdatePlayerName()
		{
			_text.SetText(SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().PlayerName);
		}
	}
}
