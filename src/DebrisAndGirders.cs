/*
 * Adds no behavior: both Start and Update have empty bodies.
 */
using UnityEngine;

public class DebrisAndGirders : MonoBehaviour
{
        private void Start()
        {
                
        }

        private void Update()
        {
                
        }
}
