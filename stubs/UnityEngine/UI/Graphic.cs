// Stand-in for Unity's UnityEngine.UI graphics (Graphic, Text, Image, VertexHelper): values are stored, nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        Material _material;

        public virtual Color color { get; set; } = Color.white;

        // Each graphic gets its own material on first use (Unity hands out the shared default UI material).
        public virtual Material material
        {
            get { return _material ?? (_material = new Material((Shader)null)); }
            set { _material = value; }
        }

        public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>(); } }

        // No tween: the CanvasRenderer alpha is set to the target at once.
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            var cr = canvasRenderer;
            if (cr != null) cr.SetAlpha(alpha);
        }

        public virtual void SetMaterialDirty() { }
        public virtual void SetNativeSize() { }
        protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
    }

    public class VertexHelper
    {
        public void Clear() { }
    }

    public class Text : Graphic
    {
        public virtual string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; }
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }
    }

    public class Image : Graphic
    {
        float _fillAmount = 1;

        public Sprite sprite { get; set; }
        public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); } }
    }
}
