using UnityEngine;

namespace Framework
{
    /// <summary>
    /// A page of the guide. The last page, when activated, emits "guide_end" with its index.
    /// </summary>
    public class UIGuidePage : BaseScript
    {
        public void Activate(bool b)
        {
            if (b)
            {
                int i = transform.GetSiblingIndex();
                if (i == transform.parent.childCount - 1)
                {
                    Common.EmitEvent("guide_end", i);
                }
            }
        }
    }
}
