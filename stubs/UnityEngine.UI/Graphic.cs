// Stand-in for UnityEngine.UI.Graphic (Unity UI): color, and alpha fades run over frames on its CanvasRenderer.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        Action fade;

        /// <summary>
        /// Setting color only stores it; Unity also marks the graphic's vertices dirty so it is
        /// redrawn.
        /// </summary>
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }

        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            CanvasRenderer r = Renderer();
            if (fade != null) Engine.Updating -= fade;
            fade = null;
            if (duration <= 0) { r.SetAlpha(alpha); return; }
            float from = r.GetAlpha(), t = 0;
            Action step = null;
            step = () =>
            {
                t += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                r.SetAlpha(Mathf.Lerp(from, alpha, t / duration));
                if (t < duration) return;
                Engine.Updating -= step;
                if (fade == step) fade = null;
            };
            fade = step;
            Engine.Updating += step;
        }

        // Unity adds the CanvasRenderer a Graphic needs.
        void Awake() { Renderer(); }

        CanvasRenderer Renderer()
        {
            CanvasRenderer r = GetComponent<CanvasRenderer>();
            return r ? r : gameObject.AddComponent<CanvasRenderer>();
        }
    }
}
