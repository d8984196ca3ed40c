using UnityEngine;

namespace UIExtensions
{
    public static class RectTransformExtension
    {
        /// <summary>
        /// Sets width and height around the current anchors, as the inspector's size fields do.
        /// </summary>
        public static void SetSize(this RectTransform rectTransform, Vector2 size)
        {
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
        }
    }
}
