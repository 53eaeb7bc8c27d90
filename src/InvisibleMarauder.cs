/*
 * Plays atBaseAnimation on the child animator when a collider tagged stateInvisible enters this
 * object's 2D trigger, and runArrestAnimation when it leaves.
 */
using UnityEngine;

public class InvisibleMarauder : MonoBehaviour
{
    [SerializeField] string stateInvisible = "Water";
    [SerializeField] string atBaseAnimation = "AtBase";
    [SerializeField] string runArrestAnimation = "RunArrest"; 
    private Animator animator;

    private void Start()
    {
        animator = GetComponentInChildren<Animator>();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        SwitchAnimation(other, true);
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        SwitchAnimation(other, false);
    }

    private void SwitchAnimation(Collider2D other, bool enter)
    {
        // Contacts with any other tag, or before Start has cached an animator, change nothing.
        if (other.tag.Equals(stateInvisible) && animator != null)
        {
            var nextAnimation = enter ? atBaseAnimation : runArrestAnimation;
            animator.Play(nextAnimation);
        }
    }
}
