/*
 * Component storing one string, edited as multi-line text in the inspector.
 */
using UnityEngine;

namespace Torvatra.LPW
{
    public class TextArea : MonoBehaviour
    {
        [TextArea]
        public string textContent = "";
    }
}
