/*
 * Hands out render cameras from an Inspector-assigned list.
 */
using System.Collections.Generic;
using UnityEngine;

public class RendererCameraPool : MonoBehaviour
{
    [SerializeField] private List<RendererCamera> cameras;

    /// <summary>
    /// Returns the first free camera in list order, or null when all are taken or the list is
    /// empty.
    /// </summary>
    public RendererCamera GetNextFreeCamera()
    {
        foreach (var cam in cameras)
        {
            if (cam.IsFree)
            {
                return cam;
            }
        }
        return null;
    }
    
}
