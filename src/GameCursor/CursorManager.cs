using Profile;
using Belmera.Common.Profiles;
using Belmera.Utils.Singleton;

namespace GameCursor
{
    /// <summary>
    /// Applies the active profile's choice between the system cursor and the game's own cursor.
    /// </summary>
    public class CursorManager : ApplicationSingleton<CursorManager>
    {
        private bool _systemCursor;

        public bool SystemCursor => _systemCursor;

        private void Start()
        {
            UpdateSystemCursor();
        }

        public void UpdateSystemCursor()
        {
            _systemCursor = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<EmergencyCrewPlayerProfile>().SystemCursor;
        }
    }
}
