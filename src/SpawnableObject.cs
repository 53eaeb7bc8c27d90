/*
 * Raises DestroyHandler when this object is destroyed, so listeners learn when it is gone.
 */
using System;
using UnityEngine;

public class SpawnableObject : MonoBehaviour
{
    public event Action DestroyHandler;

    private void OnDestroy()
    {
        DestroyHandler?.Invoke();
    }
}
