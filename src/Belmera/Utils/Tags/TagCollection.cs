using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Belmera.Utils.Tags
{
    [Serializable]
    public class TagCollection
    {
        [SerializeField] private List<string> _tags = new List<string>();

        public IEnumerable<string> Tags => _tags;

        // True when every given tag is in the collection.
        public bool Contains(string[] tags)
        {
            return tags.All(_tags.Contains);
        }
    }
}
