/*
 * Main menu behaviour whose Quit method ends the application through Application.Quit.
 */
using TMPro;
using UnityEngine;

namespace Main
{
	public class MainMenu : MonoBehaviour
	{
		[SerializeField]
		private TextMeshProUGUI _version;

		private void Awake()
		{
		}

		public void Quit()
		{
			Application.Quit();
		}
	}
}
