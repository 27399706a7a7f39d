// Stand-in for UnityEngine.UI.Text and UnityEngine.TextAnchor (Unity UI): holds the text; preferred size worked out from it (half the font size a character, 1.2 font sizes a line, wrapped at the rect width).
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public enum TextAnchor { MiddleLeft = 3 }
}

namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] int m_FontSize = 14;
        [SerializeField] TextAnchor m_Alignment;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }

        public float preferredWidth
        {
            get
            {
                float w = 0;
                foreach (string line in Lines()) w = Mathf.Max(w, line.Length * m_FontSize * 0.5f);
                return w;
            }
        }

        public float preferredHeight
        {
            get
            {
                float width = ((RectTransform)transform).rect.width;
                int n = 0;
                foreach (string line in Lines())
                    n += width > 0 ? Mathf.Max(1, Mathf.CeilToInt(line.Length * m_FontSize * 0.5f / width)) : 1;
                return n * m_FontSize * 1.2f;
            }
        }

        string[] Lines() { return StripTags(m_Text).Split('\n'); }

        /// <summary>The text without rich text tags (color, b, i, size).</summary>
        internal static string StripTags(string s) { return Regex.Replace(s, "</?(color|b|i|size)(=[^>]*)?>", ""); }
    }
}
