using Profile;
using Belmera.Common.Profiles;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace GameCursor
{
    /// <summary>
    /// Applies the active profile's choice between the system cursor and the game's own cursor.
    /// </summary>
    public class CursorManager : ApplicationSingleton<CursorManager>
    {
        [SerializeField] private Texture2D _cursor;

        private void Start()
        {
            UpdateSystemCursor();
        }

        public void UpdateSystemCursor()
        {
            bool systemCursor = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().SystemCursor;
            Cursor.SetCursor(systemCursor ? null : _cursor, Vector2.zero, CursorMode.Auto);
        }
    }
}
