// Stand-in for UnityStandardAssets.CrossPlatformInput.ButtonHandler (Unity Standard Assets): the virtual button's name.
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public class ButtonHandler : MonoBehaviour
    {
        public string Name;
    }
}
