/*
 * Shows a 3D model through a sprite. It borrows a render camera from RendererCameraPool, spawns
 * the prefab in front of it and feeds the camera's render texture into the sprite's material.
 * Setup runs when SceneLoader reports load completion or when ForceInit is called. The spawned
 * model's Rotator and state group are then wired to this unit's level object, and
 * RenderUnitCompleteHandler announces its Animator.
 */
using System;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.Runner;
using Belmera.Utils.Singleton;
using UnityEngine;

public class RenderedUnit : MonoBehaviour
{
    [SerializeField] private SpriteRenderer sprite;
    [SerializeField] private GameObject prefab;
    [SerializeField] private LevelObject levelObject;

    [SerializeField] private bool rotate;
    [SerializeField] private float rotationY;

    private bool isInited = false;
    private RendererCamera camera;
    public Animator Animator3D { get; set; }
    public static event Action<Animator> RenderUnitCompleteHandler;

    private void Awake()
    {
        SceneLoader.LoadCompleteHandler += SceneLoaded;
    }

    /// <summary>
    /// Only this entry checks isInited. A call made before setup succeeded, such as when no camera
    /// was free, runs the whole setup again.
    /// </summary>
    public void ForceInit()
    {
        if (isInited)
        {
            return;
        }
        SceneLoaded();
    }

    private void SceneLoaded()
    {
        Debug.LogError("Scene loaded!");
        sprite.color = Color.white;
        var mat = sprite.material;

        camera = FindObjectOfType<RendererCameraPool>().GetNextFreeCamera();
        // When every pool camera is taken, setup stops before isInited is set, which leaves
        // ForceInit able to retry.
        if (camera == null)
        {
            return;
        }
        camera.gameObject.SetActive(true);
        var texture = camera.GetTexture();
        mat.SetTexture("RenTexture2D", texture);
        var obj = camera.SetObject(prefab);

        Animator3D = obj.GetComponentInChildren<Animator>();

        // The spawned model is wired to the level object only when the level object has no
        // Animator of its own.
        if (levelObject.GetComponent<Animator>() == null)
        {
            SetComponents(obj);
        }

        if (rotate)
        {
            obj.transform.rotation = Quaternion.Euler(0f, rotationY, 0);
        }
        
        // Animator3D can be null if the prefab has no Animator in its children.
        RenderUnitCompleteHandler?.Invoke(Animator3D);
        
        isInited = true;
    }

    private void SetComponents(GameObject obj)
    {
        // The model must contain a Rotator, which receives this object's RunnerComponent; the
        // state group is optional.
        obj.GetComponentInChildren<Rotator>().SetRunner(gameObject.GetComponent<RunnerComponent>());
        obj.GetComponentInChildren<Rotator>().SetLevelObject(levelObject);

        obj.GetComponentInChildren<Stated3DObjectsGroup>()?.SetLevelObject(levelObject);
    }

    private void OnDestroy()
    {
        SceneLoader.LoadCompleteHandler -= SceneLoaded;
    }
    public Animator GetAnimator()
    {
        // Reads from the prefab asset, not from the spawned copy held in Animator3D.
        return prefab.GetComponentInChildren<Animator>();
    }
}
