/*
 * Sets the animator's Water flag and starts a sound while this object is inside a trigger with the
 * configured water tag. It clears the flag and stops that sound when the object leaves.
 */
using Belmera.Common.Audio;
using Belmera.Game.LevelObject.Components.AudioComponent;
using Belmera.Utils.Singleton;
using UnityEngine;

public class SwimComponent : MonoBehaviour
{
    [SerializeField]
    private string waterTag;

    [SerializeField]
    private Animator animator;

    [SerializeField]
    private AudioData audioData;

    private AudioComponent audioComponent;

    private AudioSource audioSource;

    private void Start()
    {
        audioComponent = GetComponent<AudioComponent>();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Compares the tag string exactly; triggers with other tags are ignored.
        if (other.tag.Equals(waterTag))
        {
            animator.SetBool("Water", true);
            if (audioComponent != null && audioData != null)
            {
                // Only the most recent audio source is kept, and it is the one the exit handler
                // stops.
                audioSource = SceneSingleton<AudioManager>.Instance.PlaySound(audioComponent, audioData);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.tag.Equals(waterTag))
        {
            animator.SetBool("Water", false);
            if (audioSource != null || audioData != null)
            {
                SceneSingleton<AudioManager>.Instance.StopSound(audioSource);
            }
        }
    }
}
