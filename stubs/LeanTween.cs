// Replacement for the LeanTween tweening plug-in, written from the game's callers: tweens run on
// unscaled time, driven by a hidden object kept across scene loads.
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Image = UnityEngine.UI.Image;

/// <summary>
/// Only four of LeanTween's ease types exist here; the plug-in's enum has many more.
/// </summary>
public enum LeanTweenType { linear, easeOutElastic, easeOutBack, easeInBack }

public class LTDescr
{
    internal GameObject target;
    internal bool hasTarget, started, reversed, paused, alive = true;
    internal float time, delay, passed;
    internal int legsLeft, repeatsLeft;
    internal LeanTweenType ease;
    internal Action init;
    internal Action<float> apply;
    internal Action<float> onUpdate;
    internal Action<Color> onUpdateColor;
    internal Action onComplete, onStart;

    public LTDescr setOnUpdate(Action<float> action) { onUpdate = action; return this; }
    public LTDescr setOnUpdate(Action<Color> action) { onUpdateColor = action; return this; }
    public LTDescr setOnComplete(Action action) { onComplete = action; return this; }
    public LTDescr setOnStart(Action action) { onStart = action; return this; }
    public LTDescr setDelay(float seconds) { delay = seconds; return this; }
    public LTDescr setEase(LeanTweenType type) { ease = type; return this; }
    /// <summary>
    /// A count of -1 gives no return leg here, while LeanTween pings back and forth without end for
    /// -1.
    /// </summary>
    public LTDescr setLoopPingPong(int loops) { legsLeft = 2 * loops - 1; return this; }
    public LTDescr setRepeat(int repeats) { repeatsLeft = repeats < 0 ? -1 : repeats - 1; return this; }

    internal float Eased(float t)
    {
        const float c1 = 1.70158f, c3 = c1 + 1f;
        switch (ease)
        {
            case LeanTweenType.easeOutElastic:
                if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * (2f * Mathf.PI / 3f)) + 1f;
            case LeanTweenType.easeOutBack:
                return 1f + c3 * Mathf.Pow(t - 1f, 3f) + c1 * Mathf.Pow(t - 1f, 2f);
            case LeanTweenType.easeInBack:
                return c3 * t * t * t - c1 * t * t;
            default:
                return t;
        }
    }

    // Returns false once the tween is finished.
    internal bool Advance(float dt)
    {
        if (!started)
        {
            delay -= dt;
            if (delay > 0f) return true;
            dt = -delay;
            started = true;
            onStart?.Invoke();
            if (!alive) return false;
            init?.Invoke();
        }
        passed += dt;
        float ratio = time <= 0f ? 1f : Mathf.Min(passed / time, 1f);
        float eased = Eased(reversed ? 1f - ratio : ratio);
        apply?.Invoke(eased);
        if (!alive) return false;
        if (ratio < 1f) return true;
        passed = time > 0f ? passed - time : 0f;
        if (legsLeft > 0) { legsLeft--; reversed = !reversed; return true; }
        if (repeatsLeft != 0)
        {
            if (repeatsLeft > 0) repeatsLeft--;
            onComplete?.Invoke();
            return alive;
        }
        return false;
    }
}

public static class LeanTween
{
    /// <summary>
    /// The list has no cap; LeanTween keeps a fixed pool of tween slots, 400 by default.
    /// </summary>
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static LeanTweenDriver driver;

    static LTDescr Add(GameObject target, float time)
    {
        if (driver == null)
        {
            var go = new GameObject("~LeanTween");
            UnityEngine.Object.DontDestroyOnLoad(go);
            driver = go.AddComponent<LeanTweenDriver>();
        }
        var t = new LTDescr { target = target, hasTarget = !ReferenceEquals(target, null), time = time };
        tweens.Add(t);
        return t;
    }

    internal static void Update()
    {
        float dt = Time.unscaledDeltaTime;
        foreach (var t in tweens.ToArray())
        {
            if (!t.alive || t.paused) continue;
            if (t.hasTarget && t.target == null) { Drop(t); continue; }
            if (!t.Advance(dt) && t.alive)
            {
                Drop(t);
                t.onComplete?.Invoke();
            }
        }
    }

    static void Drop(LTDescr t) { t.alive = false; tweens.Remove(t); }

    static float Lerp(float a, float b, float t) { return a + (b - a) * t; }

    public static LTDescr value(float from, float to, float time)
    {
        return value(null, from, to, time);
    }

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        var t = Add(gameObject, time);
        t.apply = e => t.onUpdate?.Invoke(Lerp(from, to, e));
        return t;
    }

    public static LTDescr value(GameObject gameObject, Color from, Color to, float time)
    {
        var t = Add(gameObject, time);
        t.apply = e => t.onUpdateColor?.Invoke(Color.Lerp(from, to, e));
        return t;
    }

    public static LTDescr move(RectTransform rt, Vector2 to, float time)
    {
        var t = Add(rt.gameObject, time);
        Vector2 from = default;
        t.init = () => from = rt.anchoredPosition;
        t.apply = e => rt.anchoredPosition = from + (to - from) * e;
        return t;
    }

    public static LTDescr move(GameObject gameObject, Vector2 to, float time)
    {
        var t = Add(gameObject, time);
        Vector3 from = default;
        t.init = () => from = gameObject.transform.position;
        t.apply = e => gameObject.transform.position =
            new Vector3(Lerp(from.x, to.x, e), Lerp(from.y, to.y, e), from.z);
        return t;
    }

    public static LTDescr moveY(RectTransform rt, float to, float time)
    {
        var t = Add(rt.gameObject, time);
        float from = 0f;
        t.init = () => from = rt.anchoredPosition.y;
        t.apply = e => { var p = rt.anchoredPosition; p.y = Lerp(from, to, e); rt.anchoredPosition = p; };
        return t;
    }

    public static LTDescr scale(RectTransform rt, Vector3 to, float time)
    {
        var t = Add(rt.gameObject, time);
        Vector3 from = default;
        t.init = () => from = rt.localScale;
        t.apply = e => rt.localScale = from + (to - from) * e;
        return t;
    }

    public static LTDescr color(RectTransform rt, Color to, float time)
    {
        var t = Add(rt.gameObject, time);
        var image = rt.GetComponent<Image>();
        var text = image == null ? rt.GetComponent<TMP_Text>() : null;
        Color from = default;
        t.init = () => from = image != null ? image.color : text != null ? text.color : to;
        t.apply = e =>
        {
            var c = from + (to - from) * e;
            if (image != null) image.color = c;
            else if (text != null) text.color = c;
        };
        return t;
    }

    public static LTDescr delayedCall(float delay, Action callback)
    {
        return Add(null, delay).setOnComplete(callback);
    }

    public static LTDescr delayedCall(GameObject gameObject, float delay, Action callback)
    {
        return Add(gameObject, delay).setOnComplete(callback);
    }

    public static bool isTweening(GameObject gameObject)
    {
        return !ReferenceEquals(gameObject, null) && tweens.Exists(t => ReferenceEquals(t.target, gameObject));
    }

    public static bool isTweening(RectTransform rt)
    {
        return isTweening(rt.gameObject);
    }

    public static void cancel(GameObject gameObject)
    {
        foreach (var t in tweens.ToArray())
            if (!ReferenceEquals(gameObject, null) && ReferenceEquals(t.target, gameObject)) Drop(t);
    }

    public static void cancelAll()
    {
        foreach (var t in tweens.ToArray()) Drop(t);
    }

    public static void pauseAll()
    {
        foreach (var t in tweens) t.paused = true;
    }

    public static void resumeAll()
    {
        foreach (var t in tweens) t.paused = false;
    }
}

internal class LeanTweenDriver : MonoBehaviour
{
    void Update() { LeanTween.Update(); }
}
