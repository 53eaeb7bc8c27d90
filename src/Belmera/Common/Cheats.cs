/*
 * Holds one global flag, Enabled, false until code sets it.
 */
namespace Belmera.Common
{
    public static class Cheats
    {
        public static bool Enabled { get; set; }
    }
}
