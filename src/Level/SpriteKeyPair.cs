/*
 * Serializable pairing of a sprite with a localization key string.
 */
using UnityEngine;

namespace Level
{
    [System.Serializable]
    public struct SpriteKeyPair
    {
        [SerializeField] public Sprite sprite;
        [SerializeField] public string localizationKey;
    }
}
