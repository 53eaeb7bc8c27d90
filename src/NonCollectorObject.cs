/*
 * Deactivates its own game object in Awake, hiding it as soon as it loads.
 */
using UnityEngine;

public class NonCollectorObject : MonoBehaviour
{
    private void Awake()
    {
        gameObject.SetActive(false);
    }
}
