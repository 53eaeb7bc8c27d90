/*
 * Exposes a settings object assigned in the inspector through a read-only property.
 */
using UnityEngine;

public class BottomButtonSettings : MonoBehaviour
{
    [SerializeField]
    private GameObject settings;
    public GameObject Settings => settings;
}
