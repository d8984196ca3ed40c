/*
 * Spawns short-lived UI text that rises, fades out and then destroys itself. Each instance's Start
 * copies its inspector values into static defaults, and the static CreateFloatingText falls back
 * on those defaults for any argument the caller omits, so the most recent Start to run sets them.
 * LeanTween drives both the fade and the upward move.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.InteropServices;

public class FloatingTextManager : MonoBehaviour
{

    /// <summary>
    /// Built-in font used when neither the argument nor the configured default supplies one.
    /// </summary>
    static readonly string DEFAULT_FONT_NAME = "Arial.ttf";

    /// <summary>
    /// This is a list of the Editor overrideable values of this class.
    /// The reason these are not static variables is because the static variables don't save between instances
    /// </summary>
    [SerializeField]
    private Font EDITOR_FONT;
    [SerializeField]
    private Color EDITOR_COLOR = Color.white;
    [SerializeField]
    private int EDITOR_FONT_SIZE = 50;
    [SerializeField]
    private Vector3 EDITOR_POSITION = Vector3.zero;
    [SerializeField]
    private float EDITOR_TRANSLATION = 50f;

    private static Color DEFAULT_COLOR = Color.white;
    private static int DEFAULT_FONT_SIZE = 50;
    private static Vector3 DEFAULT_POSITION = Vector3.zero;
    private static Font DEFAULT_FONT = null;
    private static float DEFAULT_TRANSLATION = 50f;

    public void Start()
    {
        //If the Editor values have changed, use those to populate the "static" values.
        if (EDITOR_COLOR != DEFAULT_COLOR) DEFAULT_COLOR = EDITOR_COLOR;
        // A font size or translation of zero counts as unset and leaves the default alone. Colour
        // and position are copied whenever they differ, so a later instance can reset them.
        if (EDITOR_FONT_SIZE != 0 && EDITOR_FONT_SIZE != DEFAULT_FONT_SIZE) DEFAULT_FONT_SIZE = EDITOR_FONT_SIZE;
        if (EDITOR_POSITION != DEFAULT_POSITION) DEFAULT_POSITION = EDITOR_POSITION;
        if (EDITOR_TRANSLATION != 0 && EDITOR_TRANSLATION != DEFAULT_TRANSLATION) DEFAULT_TRANSLATION = EDITOR_TRANSLATION;
        if (EDITOR_FONT != null && EDITOR_FONT != DEFAULT_FONT) DEFAULT_FONT = EDITOR_FONT;

    }

    public static void CreateFloatingText(string textToShow,
        [Optional] Vector3? popupPosition,
        [Optional] int? fontSize,
        [Optional] Font fontToUse,
        [Optional] Color? fontColor,
        [Optional] int? translation,
        [Optional] GameObject parent,
        [Optional, DefaultParameterValue(1f)] float timeOnScreen,
        [Optional, DefaultParameterValue(TextAnchor.MiddleCenter)] TextAnchor alignment)
    {
        // This lookup runs before parent is checked, so a Canvas must exist in the scene even when
        // a parent is passed.
        GameObject myCanvas = FindObjectOfType<Canvas>().gameObject;

        GameObject newObj = new GameObject("tempTextGC", typeof(CanvasRenderer), typeof(Text));

        newObj.transform.SetParent(parent != null ? parent.transform : myCanvas.transform);
        newObj.transform.localScale = Vector3.one;
        newObj.transform.position = (popupPosition != null) ? (Vector3)popupPosition : DEFAULT_POSITION;

        // The font falls back from the argument to the configured default and then to the built-in
        // font. The error below fires only if all three are missing.
        newObj.GetComponent<Text>().font = fontToUse ?? (DEFAULT_FONT != null ? DEFAULT_FONT : Resources.GetBuiltinResource<Font>(DEFAULT_FONT_NAME));
        newObj.GetComponent<Text>().color = (fontColor != null) ? (Color)fontColor : DEFAULT_COLOR;
        newObj.GetComponent<Text>().fontSize = (fontSize != null) ? (int)fontSize : DEFAULT_FONT_SIZE;

        if (newObj.GetComponent<Text>().font == null)
            Debug.LogError("ERROR: Could not load font '" + DEFAULT_FONT_NAME + "' from resources for floating text: " + textToShow);

        // Null or empty text is shown as the literal ERROR.
        newObj.GetComponent<Text>().text = string.IsNullOrEmpty(textToShow) ? "ERROR" : textToShow;

        // Overflow on both axes lets text extend past its rect instead of wrapping or being cut
        // off.
        newObj.GetComponent<Text>().horizontalOverflow = HorizontalWrapMode.Overflow;
        newObj.GetComponent<Text>().verticalOverflow = VerticalWrapMode.Overflow;

        newObj.GetComponent<Text>().alignment = alignment;

        // With timeOnScreen 1, the fade starts at 0.5 s and lasts 0.4 s, so it ends 0.1 s before
        // the move finishes and the object is destroyed.
        LeanTween.delayedCall(timeOnScreen / 2.0f, () =>
        {
            // Destroyed Unity objects compare equal to null, so this callback skips text that was
            // already removed, for example along with its parent.
            if (newObj != null)
                newObj.GetComponent<Text>().CrossFadeAlpha(0, (timeOnScreen / 2.0f) - 0.1f, false);
        });

        // The rise uses translation or else the float default, truncated to whole units: a default
        // of 50.7 lifts the text by 50.
        LeanTween.moveLocalY(newObj, newObj.transform.localPosition.y + (int)(translation ?? DEFAULT_TRANSLATION), timeOnScreen)
            .setOnComplete(() =>
            {
                if (newObj != null)
                    Destroy(newObj);
            });
    }


}
