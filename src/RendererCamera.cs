/*
 * Wraps one off-screen camera whose target texture shows a single spawned object.
 */
using UnityEngine;

public class RendererCamera : MonoBehaviour
{
    public bool IsFree { get; private set; } = true;
    private Camera camera;
    private RenderTexture renderTexture;
    private void Awake()
    {
        camera = GetComponentInChildren<Camera>();
        // Cached once, so a texture assigned to the camera later is not picked up.
        renderTexture = camera.targetTexture;
    }

    public RenderTexture GetTexture()
    {
        if (renderTexture == null)
        {
            // Logs the error but still returns null to the caller.
            Debug.LogError("RenderTexture is null");
        }
        return renderTexture;
    }

    public GameObject SetObject(GameObject prefab)
    {
        var obj = Instantiate(prefab, transform.position, Quaternion.identity);
        obj.transform.SetParent(transform);
        // Marks the camera as taken, so RendererCameraPool skips it from then on.
        IsFree = false;
        return obj;
    }
}
