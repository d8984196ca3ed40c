// Stands in for the LeanTween tweening library: tweens advance each frame in scaled time on a hidden
// DontDestroyOnLoad object, set their target (transform, UI alpha or a callback) and then call onComplete.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Declares only seven of the library's ease types, so the numeric values do not match LeanTween's
/// own enum, which starts with notUsed and has many more members.
/// </summary>
public enum LeanTweenType
{
    linear,
    easeOutQuad,
    easeInCubic,
    easeInOutQuad,
    easeInOutQuart,
    easeOutSine,
    easeOutElastic
}

/// <summary>
/// Only the delay, the ease and onComplete can be set here; the library's LTDescr also has setters
/// for loops, per-update callbacks and unscaled time, among others.
/// </summary>
public class LTDescr
{
    internal GameObject target;
    internal bool hasTarget;
    internal float time, delay, passed;
    internal LeanTweenType ease = LeanTweenType.linear;
    // Reads the start values when the tween starts (after its delay) and returns the setter for an eased ratio.
    internal Func<Action<float>> begin;
    internal Action<float> apply;
    internal Action onComplete;

    public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }

    public LTDescr setDelay(float delay) { this.delay = delay; return this; }

    /// <summary>One slot: a later call replaces the earlier callback.</summary>
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
}

public class LeanTween : MonoBehaviour
{
    private static LeanTween _runner;
    private readonly List<LTDescr> _tweens = new List<LTDescr>();

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return Add(gameObject, time, () => r => callOnUpdate(Lerp(from, to, r)));
    }

    public static LTDescr value(GameObject gameObject, Action<Color> callOnUpdate, Color from, Color to, float time)
    {
        return Add(gameObject, time, () => r => callOnUpdate(new Color(Lerp(from.r, to.r, r), Lerp(from.g, to.g, r), Lerp(from.b, to.b, r), Lerp(from.a, to.a, r))));
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        return Add(gameObject, time, () => { var t = gameObject.transform; var from = t.position; return r => t.position = Lerp(from, to, r); });
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        return Add(gameObject, time, () => { var t = gameObject.transform; var from = t.localPosition; return r => t.localPosition = Lerp(from, to, r); });
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        return Add(gameObject, time, () =>
        {
            var t = gameObject.transform;
            var from = t.localPosition.y;
            return r => { var p = t.localPosition; p.y = Lerp(from, to, r); t.localPosition = p; };
        });
    }

    public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
    {
        return Add(gameObject, time, () => { var t = gameObject.transform; var from = t.localEulerAngles; return r => t.localEulerAngles = Lerp(from, to, r); });
    }

    public static LTDescr rotateZ(GameObject gameObject, float to, float time)
    {
        return Add(gameObject, time, () =>
        {
            var t = gameObject.transform;
            var from = t.eulerAngles.z;
            return r => { var e = t.eulerAngles; e.z = Lerp(from, to, r); t.eulerAngles = e; };
        });
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        return Add(gameObject, time, () => { var t = gameObject.transform; var from = t.localScale; return r => t.localScale = Lerp(from, to, r); });
    }

    /// <summary>Fades the UI graphic (Image, Text...) on the rect's object.</summary>
    public static LTDescr alpha(RectTransform rectTransform, float to, float time)
    {
        return Add(rectTransform.gameObject, time, () =>
        {
            var graphic = rectTransform.GetComponent<Graphic>();
            if (graphic == null) return r => { };
            var from = graphic.color.a;
            return r => { var c = graphic.color; c.a = Lerp(from, to, r); graphic.color = c; };
        });
    }

    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        return Add(null, delayTime, () => r => { }).setOnComplete(callback);
    }

    /// <summary>Stops the object's tweens where they are; their onComplete is not called.</summary>
    public static void cancel(GameObject gameObject)
    {
        if (_runner != null)
            _runner._tweens.RemoveAll(d => d.hasTarget && d.target == gameObject);
    }

    private static LTDescr Add(GameObject gameObject, float time, Func<Action<float>> begin)
    {
        if (_runner == null)
        {
            var go = new GameObject("~LeanTween");
            DontDestroyOnLoad(go);
            _runner = go.AddComponent<LeanTween>();
        }
        var descr = new LTDescr { target = gameObject, hasTarget = gameObject != null, time = time, begin = begin };
        // There is no cap on simultaneous tweens here, while the library limits their number
        // through LeanTween.init.
        _runner._tweens.Add(descr);
        return descr;
    }

    private void Update()
    {
        foreach (var d in _tweens.ToArray())
        {
            if (!_tweens.Contains(d))
                continue;
            // A tween whose object was destroyed is dropped.
            if (d.hasTarget && d.target == null)
            {
                _tweens.Remove(d);
                continue;
            }
            d.passed += Time.deltaTime;
            if (d.passed < d.delay)
                continue;
            if (d.apply == null)
                d.apply = d.begin();
            float ratio = d.time <= 0f ? 1f : Mathf.Min(1f, (d.passed - d.delay) / d.time);
            d.apply(Ease(d.ease, ratio));
            if (ratio >= 1f)
            {
                _tweens.Remove(d);
                if (d.onComplete != null)
                    d.onComplete();
            }
        }
    }

    private static float Ease(LeanTweenType type, float t)
    {
        switch (type)
        {
            case LeanTweenType.easeOutQuad: return 1f - (1f - t) * (1f - t);
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) / 2f;
            case LeanTweenType.easeInOutQuart: return t < 0.5f ? 8f * t * t * t * t : 1f - (float)Math.Pow(2f - 2f * t, 4) / 2f;
            case LeanTweenType.easeOutSine: return (float)Math.Sin(t * Math.PI / 2);
            case LeanTweenType.easeOutElastic:
                return t <= 0f ? 0f : t >= 1f ? 1f : (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
            default: return t;
        }
    }

    // The end ratio gives the end value exactly.
    private static float Lerp(float from, float to, float r) { return r == 1f ? to : from + (to - from) * r; }

    private static Vector3 Lerp(Vector3 from, Vector3 to, float r) { return new Vector3(Lerp(from.x, to.x, r), Lerp(from.y, to.y, r), Lerp(from.z, to.z, r)); }
}
