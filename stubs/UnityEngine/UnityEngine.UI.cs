// Stands in for Unity's UnityEngine.UI (not the real engine): widgets hold their values; nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
    public abstract class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    /// <summary>
    /// Has no onClick, unlike Unity's Button.
    /// </summary>
    public class Button : Behaviour
    {
    }

    public class Dropdown : Behaviour
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        /// <summary>
        /// Unlike Unity's Dropdown.value, setting this neither clamps it nor raises onValueChanged.
        /// </summary>
        public int value;
        public List<OptionData> options = new List<OptionData>();
        public void AddOptions(List<string> texts) { options.AddRange(texts.Select(t => new OptionData(t))); }
        internal override Component Copy()
        {
            var d = (Dropdown)base.Copy();
            d.options = new List<OptionData>(options);
            return d;
        }
    }
}
