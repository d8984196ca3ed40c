/*
 * Adds Image.SetAlpha, which changes only the alpha channel of an image's colour.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UIExtensions
{
    public static class UIImageExtension
    {
        public static void SetAlpha(this Image image, float alpha)
        {
            // Color is a struct, so a copy is edited and assigned back. Assigning to image.color.a
            // directly would not compile.
            var color = image.color;
            color.a = alpha;
            image.color = color;
        }
            
    }
}
