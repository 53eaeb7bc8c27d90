/*
 * Exposes a serialized settings object as a read-only property.
 */
using UnityEngine;

public class RightButtonSettings : MonoBehaviour
{
    [SerializeField] private GameObject settings;
    public GameObject Settings => settings;
}
