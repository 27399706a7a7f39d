/*
 * Each Space press during a logic update flips a flag and copies it into the animator's open
 * parameter.
 */
using UnityEngine;

namespace Framework
{
    public class TestUISystem : BaseScript
    {
        public Animator anim;
        bool open;
        protected override void UpdateLogic()
        {
            base.UpdateLogic();
            if (Input.GetKeyDown(KeyCode.Space))
            {
                open = !open;
                anim.SetBool("open", open);
            }
        }
    }
}
