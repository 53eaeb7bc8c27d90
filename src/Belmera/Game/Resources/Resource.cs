using UnityEngine;

namespace Belmera.Game.Resources
{
    // A resource; its asset name is its key. Persistent ones live in the player profile.
    public class Resource : ScriptableObject
    {
        [SerializeField] private bool _persistent;
        [SerializeField] private Sprite[] _sprite = new Sprite[0];

        public bool Persistent => _persistent;

        public Sprite[] Sprite => _sprite;
    }
}
