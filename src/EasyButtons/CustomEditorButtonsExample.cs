/*
 * Adds an inspector button through the EasyButtons Button attribute that logs a greeting when
 * pressed.
 */
using UnityEngine;

namespace EasyButtons
{
    public class CustomEditorButtonsExample : MonoBehaviour
    {
        [Button("Custom Editor Example")]
        private void SayHello()
        {
            Debug.Log("Hello from custom editor");
        }
    }
}
