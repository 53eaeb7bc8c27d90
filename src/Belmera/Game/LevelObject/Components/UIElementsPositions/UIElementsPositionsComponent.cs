/*
 * Stores an offset per prefab for the UI element made from it. GetUIElementPositionFor matches the
 * prefab by reference and returns the first entry, or null when none is listed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.UIElementsPositions
{
    // Where UI elements made from given prefabs sit, relative to the object.
    public class UIElementsPositionsComponent : MonoBehaviour
    {
        [SerializeField] private List<UIElementPosition> _positions = new List<UIElementPosition>();

        public UIElementPosition GetUIElementPositionFor(GameObject prefab)
        {
            return _positions.Find(position => position.Prefab == prefab);
        }
    }

    [Serializable]
    public class UIElementPosition
    {
        [SerializeField] private GameObject _prefab;
        [SerializeField] private Vector3 _elementPosition;

        public GameObject Prefab => _prefab;

        public Vector3 ElementPosition => _elementPosition;
    }
}
