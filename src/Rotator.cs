/*
 * Sets the facing and animation offset of a spawned 3D model that stands for a level object.
 * RenderedUnit supplies the runner and the level object through SetRunner and SetLevelObject. The
 * level-object event subscription made in Awake is removed in OnDestroy.
 */
using EasyButtons;
using Belmera.Common.Events;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.Builder;
using Belmera.Game.LevelObject.Components.Runner;
using Belmera.Utils.Singleton;
using UnityEngine;

public class Rotator : MonoBehaviour
{
    [SerializeField] private Vector2 idleRotation;
    [SerializeField] private bool randomizeAnimation;

    [SerializeField, HideInInspector] internal string[] states;
    [SerializeField, HideInInspector] internal int mask = 1;

    private float defRotationY;

    private RunnerComponent runner;
    private Animator animator;
    private LevelObject levelObject;
    private bool isLookingAtCam; 
    [SerializeField] private bool useFormula;

    private void Awake()
    {
        SceneSingleton<EventManager>.Instance.AddEventListener<LevelObjectEvent>(OnLevelObjectEvent);
    }

    private void Start()
    {
        animator = GetComponent<Animator>();
    }

    private void OnLevelObjectEvent(LevelObjectEvent obj)
    {
        if (obj.EventSubtype != LevelObjectEventType.HasNewProblem)
        {
            return;
        }

        if (obj.Target != levelObject)
        {
            return;
        }
    }

    void Update()
    {
    }
    /// <summary>
    /// Returns the unsigned angle between a and b in degrees, signed by which side of normal × a
    /// the vector b lies on. With a forward, b right and normal up, the result is +90. Mathf.Sign
    /// returns 1 for 0, so b lying along a counts as positive.
    /// </summary>
    public float SignedAngle(Vector3 a, Vector3 b, Vector3 normal)
    {
        Vector3 right = Vector3.Cross(normal, a).normalized;
        float d2 = Vector3.Dot(b.normalized, right);
        return Mathf.Acos(Vector3.Dot(a.normalized, b.normalized)) * Mathf.Rad2Deg * Mathf.Sign(d2);
    }

    private void LookAtCamera()
    {
        // idleRotation holds the x and z of a horizontal facing direction; the model turns toward
        // it with up kept vertical.
        transform.rotation = Quaternion.LookRotation(new Vector3(idleRotation.x, 0f, idleRotation.y), Vector3.up);

        if (randomizeAnimation)
        {
            // Starts the current state at a random point within its first 70 percent, so copies
            // sharing a clip start at different points.
            animator.ForceStateNormalizedTime(Random.Range(0f, 0.7f));
        }
    }

    public void SetRunner(RunnerComponent runner)
    {
        this.runner = runner;
    }

    public void SetLevelObject(LevelObject levelObject)
    {
        this.levelObject = levelObject;

        if (randomizeAnimation)
        {
            // Fetched here because this can run right after the model is spawned, before Start has
            // cached the Animator.
            animator = GetComponent<Animator>();
            animator.ForceStateNormalizedTime(Random.Range(0f, 0.8f));
            LookAtCamera();
        }

        // Assigns the current state name to itself, which runs the property's setter again with
        // the unchanged value.
        levelObject.CurrentStateName = levelObject.CurrentStateName;
    }
    private void OnDestroy()
    {
        SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelObjectEvent>(OnLevelObjectEvent);
    }
}
