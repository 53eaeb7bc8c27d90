using UnityEngine;

namespace Belmera.Common.Audio
{
    public class AudioData : ScriptableObject
    {
        [SerializeField] private AudioClip _clip;
        [SerializeField] private bool _music;
        [SerializeField] private bool _loop;

        public AudioClip Clip => _clip;

        // Music plays at the music volume, everything else at the sound volume.
        public bool Music => _music;

        public bool Loop => _loop;
    }
}
