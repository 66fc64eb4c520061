// Stand-in for UnityEngine.UI.Text: a Graphic holding a string. No font is rendered; preferredHeight
// is estimated from the text's lines wrapped to the rectangle's width at Unity's default font size.
using System;

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        private const float FontSize = 14f;
        private const float CharacterWidth = FontSize * 0.5f;
        private const float LineHeight = FontSize * 1.15f;

        [SerializeField] private string m_Text = "";

        // Null is stored as the empty string, as in Unity.
        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        public virtual float preferredHeight
        {
            get
            {
                string shown = text;
                if (string.IsNullOrEmpty(shown))
                {
                    return 0f;
                }
                float width = rectTransform != null ? rectTransform.rect.width : 0f;
                int lines = 0;
                foreach (string line in shown.Split('\n'))
                {
                    if (width <= 0f || line.Length == 0)
                    {
                        lines++;
                    }
                    else
                    {
                        lines += Math.Max(1, (int)Math.Ceiling(line.Length * CharacterWidth / width));
                    }
                }
                return lines * LineHeight;
            }
        }
    }
}
