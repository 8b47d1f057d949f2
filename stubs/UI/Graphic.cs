// Stand-in for Unity's UnityEngine.UI Graphic, Text and Image (Unity is not on this machine): they
// hold what they would draw; the host's `screen` reads Text.text.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public virtual Material material { get; set; }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Text : Graphic
    {
        private string _text = "";

        public virtual string text {
            get { return _text; }
            set { _text = value ?? ""; }
        }

        public int fontSize { get; set; } = 14;
        public float lineSpacing { get; set; } = 1;
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
        public int resizeTextMinSize { get; set; } = 10;
        public int resizeTextMaxSize { get; set; } = 40;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }

        /// <summary>Sizes the rect to the sprite's pixel size.</summary>
        public virtual void SetNativeSize() {
            if (sprite != null) rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }
}
