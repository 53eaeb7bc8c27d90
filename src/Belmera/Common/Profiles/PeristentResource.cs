/*
 * A serializable named float counter: the name is fixed at construction, the count can be read and
 * changed.
 */
using System;

namespace Belmera.Common.Profiles
{
    [Serializable]
    public class PeristentResource
    {
        private string _name;
        private float _count;

        public PeristentResource(string name, float count)
        {
            _name = name;
            _count = count;
        }

        public string Name => _name;

        public float Count { get => _count; set => _count = value; }
    }
}
