// Stand-in for UnityEngine.Canvas and UnityEngine.RenderMode (Unity UI): render mode, camera and sorting, kept as set.
namespace UnityEngine
{
    /// <summary>
    /// Lacks Unity's ScreenSpaceOverlay (0), yet that is still the default renderMode here, as in
    /// Unity.
    /// </summary>
    public enum RenderMode { ScreenSpaceCamera = 1, WorldSpace = 2 }

    public class Canvas : Behaviour
    {
        [SerializeField] RenderMode m_RenderMode;
        [SerializeField] Camera m_Camera;
        [SerializeField] string m_SortingLayerName = "Default";
        [SerializeField] int m_SortingOrder;

        public RenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; } }
        public Camera worldCamera { get { return m_Camera; } set { m_Camera = value; } }
        public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
    }
}
