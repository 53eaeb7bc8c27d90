/*
 * Pairs a resource with a float amount; work results handed to workers and count-change events
 * both carry it.
 */
using System;
using UnityEngine;

namespace Belmera.Game.Resources
{
    [Serializable]
    public class ResourceValue
    {
        [SerializeField] private Resource _resource;
        [SerializeField] private float _count;

        public Resource Resource
        {
            get => _resource;
            set => _resource = value;
        }

        public float Count
        {
            get => _count;
            set => _count = value;
        }
    }
}
