/*
 * Drives a CrossPlatformInputManager button under the inherited Name. While held with
 * activateInterval above zero, Activate re-presses the button by sending Up then Down every
 * interval.
 */
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

namespace Framework
{
    public class VirtualButton : ButtonHandler
    {
        public float activateInterval;

        public void SetDownState() {
            CrossPlatformInputManager.SetButtonDown(Name);
            if(activateInterval > 0) {
                InvokeRepeating("Activate", activateInterval, activateInterval);
            }
        }

        public void SetUpState() {
            CrossPlatformInputManager.SetButtonUp(Name);
            if(activateInterval > 0) {
                CancelInvoke("Activate");
            }
        }

        void Activate() {
            CrossPlatformInputManager.SetButtonUp(Name);
            CrossPlatformInputManager.SetButtonDown(Name);
        }
    }
}
