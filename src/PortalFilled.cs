/*
 * Forwards 2D trigger entry and exit of any object with a PortalableUnit to that unit's Enter and
 * Exit. On both events it also spawns the particle prefab at the object's position plus an offset.
 */
using UnityEngine;

public class PortalFilled : MonoBehaviour
{
    [SerializeField]
    private GameObject particle;

    [SerializeField]
    private Vector3 particlesOffset;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        var portalableUnit = collision.gameObject.GetComponent<PortalableUnit>();
        if (portalableUnit)
        {
            portalableUnit.Enter();
            SpawnParticles(collision.transform);
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        var portalableUnit = collision.gameObject.GetComponent<PortalableUnit>();
        if (portalableUnit)
        {
            portalableUnit.Exit();
            SpawnParticles(collision.transform);
        }
    }

    /// <summary>
    /// The parameter hides this component's own transform, so particles appear at the colliding
    /// unit. With no prefab assigned, nothing spawns, but Enter and Exit have already been called.
    /// </summary>
    private void SpawnParticles(Transform transform)
    {
        if (!particle)
        {
            return;
        }

        var position = transform.position + particlesOffset;
        Instantiate(particle, position, Quaternion.identity);
    }
}
