/*
 * Test component that shows one joystick from a set at a time and moves a role transform on every
 * logic update by the shared input axes times a fixed factor. Switching hides the current
 * joystick, moves the index forward with wraparound and then activates only the new one.
 */
using UnityEngine;

namespace Framework
{
    public class TestJoystick : BaseScript
    {
        public Transform role;
        public GameObject[] joysticks;
        public int curJoystick;
        public void OnBtnSwitch()
        {
            joysticks[curJoystick].gameObject.SetActive(false);
            // With three joysticks, index 2 wraps to (2+1)%3 = 0.
            curJoystick = (curJoystick+1) % joysticks.Length;
            ShowJoystick();
        }
        protected override void Active()
        {
            base.Active();
            ShowJoystick();
        }
        protected override void UpdateLogic()
        {
            base.UpdateLogic();
            float joyMov = 0.5f;
            // Translate moves in the role's local space by default, so axes of 1 and 0 move it 0.5
            // units along local X per update.
            role.Translate(Common.AxisX * joyMov, Common.AxisY * joyMov, 0);
        }
        void ShowJoystick()
        {
            for (int i = 0; i < joysticks.Length; ++i)
            {
                joysticks[i].SetActive(i == curJoystick);
            }
        }
    }
}
