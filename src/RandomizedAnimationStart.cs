/*
 * Starts the Animator's current state at a random normalized time between 0 and 0.9; without an
 * Animator the component removes itself.
 */
using UnityEngine;

public class RandomizedAnimationStart : MonoBehaviour
{
    private void Start()
    {
        var animator = GetComponent<Animator>();
        if (!animator)
        {
            Destroy(this);
            return;
        }
        animator.ForceStateNormalizedTime(Random.RandomRange(0f,0.9f));
    }
}
