/*
 * Exposes an achievements object assigned in the inspector through a read-only property.
 */
using UnityEngine;

public class ButtonAchievements : MonoBehaviour
{
    [SerializeField]
    private GameObject achievements;
    public GameObject Achievements => achievements;
}
