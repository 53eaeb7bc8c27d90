using UnityEngine;

namespace Belmera.Game.LevelObject.Components.AudioComponent
{
    // Marks a level object as a sound source for AudioManager.PlaySound.
    public class AudioComponent : MonoBehaviour
    {
    }
}
