// Stand-in for UnityEngine.CanvasRenderer (Unity UI): keeps the alpha a Graphic is drawn with.
namespace UnityEngine
{
    public class CanvasRenderer : Component
    {
        float alpha = 1;

        public void SetAlpha(float alpha) { this.alpha = alpha; }
        public float GetAlpha() { return alpha; }
    }
}
