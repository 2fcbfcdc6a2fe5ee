// Stand-in for NGUI (the UI toolkit): UITweener components that interpolate a value from `from`
// to `to` over frames in their Update (after `delay`, once or ping-pong, linear or ease-in),
// and the concrete tweens on alpha, position, scale, rotation, transform and audio volume.
using System;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style { Once, PingPong }
    public enum Method { Linear, EaseIn }

    public Style style = Style.Once;
    public Method method = Method.Linear;
    public float duration = 1f;
    public float delay;
    public int tweenGroup;

    private float factor;
    private float direction = 1f;
    private bool started;
    private float delayLeft;

    // 取得（没有就添加）go 上的 T，从头开始播放
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        comp.style = Style.Once;
        comp.method = Method.Linear;
        comp.delay = 0f;
        comp.duration = duration;
        comp.factor = 0f;
        comp.direction = 1f;
        comp.started = false;
        comp.enabled = true;
        return comp;
    }

    // Begin 之后：时长为 0 的立即到终点
    protected void FinishIfInstant()
    {
        if (duration > 0f) return;
        factor = 1f;
        Sample();
        enabled = false;
    }

    public void PlayForward()
    {
        direction = 1f;
        enabled = true;
    }

    void Update()
    {
        if (!started)
        {
            started = true;
            delayLeft = delay;
            OnStart();
        }
        if (delayLeft > 0f)
        {
            delayLeft -= Time.deltaTime;
            return;
        }
        factor += duration > 0f ? direction * Time.deltaTime / duration : direction;
        if (style == Style.PingPong)
        {
            if (factor > 1f) { factor = 2f - factor; direction = -1f; }
            else if (factor < 0f) { factor = -factor; direction = 1f; }
            Sample();
        }
        else if (factor >= 1f || factor <= 0f)
        {
            factor = Math.Clamp(factor, 0f, 1f);
            Sample();
            enabled = false;
        }
        else
        {
            Sample();
        }
    }

    private void Sample()
    {
        float f = Math.Clamp(factor, 0f, 1f);
        if (method == Method.EaseIn) f = 1f - MathF.Sin(0.5f * MathF.PI * (1f - f));
        OnUpdate(f);
    }

    // 开始播放时（延迟之前）记下起点
    protected virtual void OnStart() { }

    protected abstract void OnUpdate(float factor);

    protected static Vector3 Lerp(Vector3 from, Vector3 to, float t)
    {
        return from + (to - from) * t;
    }
}

// 作用于同一物体上控件的 alpha（没有控件时只记录数值）
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;
    private float current = 1f;

    public float value
    {
        get { return current; }
        set
        {
            current = value;
            foreach (UIWidget widget in GetComponents<UIWidget>()) widget.alpha = value;
        }
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.value;
        comp.to = alpha;
        comp.FinishIfInstant();
        return comp;
    }

    protected override void OnUpdate(float factor)
    {
        value = from + (to - from) * factor;
    }
}

public class TweenPosition : UITweener
{
    internal Vector3 from;
    internal Vector3 to;

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition comp = Begin<TweenPosition>(go, duration);
        comp.from = go.transform.localPosition;
        comp.to = pos;
        comp.FinishIfInstant();
        return comp;
    }

    protected override void OnUpdate(float factor)
    {
        transform.localPosition = Lerp(from, to, factor);
    }
}

public class TweenScale : UITweener
{
    internal Vector3 from = new Vector3(1f, 1f, 1f);
    internal Vector3 to = new Vector3(1f, 1f, 1f);

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale comp = Begin<TweenScale>(go, duration);
        comp.from = go.transform.localScale;
        comp.to = scale;
        comp.FinishIfInstant();
        return comp;
    }

    protected override void OnUpdate(float factor)
    {
        transform.localScale = Lerp(from, to, factor);
    }
}

public class TweenRotation : UITweener
{
    internal Quaternion from;
    internal Quaternion to;

    public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
    {
        TweenRotation comp = Begin<TweenRotation>(go, duration);
        comp.from = go.transform.localRotation;
        comp.to = rot;
        comp.FinishIfInstant();
        return comp;
    }

    protected override void OnUpdate(float factor)
    {
        transform.localRotation = Quaternion.Slerp(from, to, factor);
    }
}

// 从 from（为空时从开始时自身的位置）到 to 的世界位置、旋转与缩放
public class TweenTransform : UITweener
{
    internal Transform from;
    internal Transform to;
    private Vector3 startPosition;
    private Quaternion startRotation;
    private Vector3 startScale;

    public static TweenTransform Begin(GameObject go, float duration, Transform to)
    {
        return Begin(go, duration, null, to);
    }

    public static TweenTransform Begin(GameObject go, float duration, Transform from, Transform to)
    {
        TweenTransform comp = Begin<TweenTransform>(go, duration);
        comp.from = from;
        comp.to = to;
        comp.FinishIfInstant();
        return comp;
    }

    protected override void OnStart()
    {
        Transform source = from != null ? from : transform;
        startPosition = source.position;
        startRotation = source.rotation;
        startScale = source.localScale;
    }

    protected override void OnUpdate(float factor)
    {
        if (to == null) return;
        transform.position = Lerp(startPosition, to.position, factor);
        transform.rotation = Quaternion.Slerp(startRotation, to.rotation, factor);
        transform.localScale = Lerp(startScale, to.localScale, factor);
    }
}

public class TweenVolume : UITweener
{
    internal float from = 1f;
    internal float to = 1f;

    public static TweenVolume Begin(GameObject go, float duration, float targetVolume)
    {
        TweenVolume comp = Begin<TweenVolume>(go, duration);
        comp.from = go.GetComponent<AudioSource>().volume;
        comp.to = targetVolume;
        comp.FinishIfInstant();
        return comp;
    }

    protected override void OnUpdate(float factor)
    {
        GetComponent<AudioSource>().volume = from + (to - from) * factor;
    }
}
