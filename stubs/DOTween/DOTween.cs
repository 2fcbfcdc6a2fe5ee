// Stand-in for DOTween (DG.Tweening, the tweening library): tweeners on Transform values and on a
// setter, and sequences (Append, Insert, AppendInterval, InsertCallback) that play over frames,
// driven by a hidden MonoBehaviour; eases as named, OnComplete fires when a tween ends.
// A tween captures its start value when it first plays (inside a sequence: when the sequence
// reaches it); a tween whose target object is destroyed stops without completing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear, InQuad, OutQuad, InOutQuad, InCubic, OutCubic }

    public enum RotateMode { Fast }

    public abstract class Tween
    {
        internal float duration;
        internal Ease ease = Ease.OutQuad;
        internal Action onComplete;
        internal bool isDone;
        internal bool isNested;
        private float elapsed;

        // 顶层每帧前进 dt
        internal void Advance(float dt)
        {
            elapsed += dt;
            Goto(elapsed);
        }

        // 播放到 time 秒处；到达终点时完成并调用 onComplete
        internal void Goto(float time)
        {
            if (isDone) return;
            float t = duration > 0f ? Math.Clamp(time / duration, 0f, 1f) : 1f;
            if (!Render(duration * Eased(ease, t), t)) return;
            if (time >= duration)
            {
                isDone = true;
                if (onComplete != null) onComplete();
            }
        }

        // 返回 false 表示已被终止（目标被销毁）
        internal abstract bool Render(float easedTime, float factor);

        internal static float Eased(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return t * (2f - t);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return (t - 1f) * (t - 1f) * (t - 1f) + 1f;
                default: return t;
            }
        }
    }

    public class Tweener : Tween
    {
        private UnityEngine.Object target;
        private Func<Action<float>> startup;
        private Action<float> apply;

        // startup 在第一次播放时记下起点，返回按进度 (0..1) 设置数值的方法
        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> startup)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
            DOTweenDriver.Add(this);
        }

        internal override bool Render(float easedTime, float factor)
        {
            if (target is not null && target == null)
            {
                isDone = true;
                return false;
            }
            if (apply == null) apply = startup();
            apply(duration > 0f ? easedTime / duration : 1f);
            return true;
        }
    }

    public class Sequence : Tween
    {
        private class Entry
        {
            public float at;
            public Tween tween;
            public Action callback;
            public bool done;
        }

        private readonly List<Entry> entries = new List<Entry>();

        internal Sequence()
        {
            ease = Ease.Linear;
            DOTweenDriver.Add(this);
        }

        public Sequence Append(Tween tween)
        {
            return Insert(duration, tween);
        }

        public Sequence Insert(float atPosition, Tween tween)
        {
            tween.isNested = true;
            Add(new Entry { at = atPosition, tween = tween }, atPosition + tween.duration);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence InsertCallback(float atPosition, Action callback)
        {
            Add(new Entry { at = atPosition, callback = callback }, atPosition);
            return this;
        }

        // 按开始时间排序（同时开始的保持加入顺序）
        private void Add(Entry entry, float end)
        {
            int index = entries.FindLastIndex(e => e.at <= entry.at) + 1;
            entries.Insert(index, entry);
            duration = Math.Max(duration, end);
        }

        internal override bool Render(float easedTime, float factor)
        {
            foreach (Entry entry in entries)
            {
                if (entry.done || easedTime < entry.at) continue;
                if (entry.tween != null)
                {
                    entry.tween.Goto(factor >= 1f ? entry.tween.duration : easedTime - entry.at);
                    entry.done = entry.tween.isDone;
                }
                else
                {
                    entry.done = true;
                    entry.callback();
                }
            }
            return true;
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }

        public static Tweener To(Action<float> setter, float startValue, float endValue, float duration)
        {
            return new Tweener(null, duration, () => f => setter(startValue + (endValue - startValue) * f));
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            return tween;
        }

        public static T OnComplete<T>(this T tween, Action action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 start = target.position;
                return f => target.position = start + (endValue - start) * f;
            });
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return MoveAxis(target, 0, endValue, duration, false, false);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return MoveAxis(target, 1, endValue, duration, false, false);
        }

        public static Tweener DOMoveZ(this Transform target, float endValue, float duration)
        {
            return MoveAxis(target, 2, endValue, duration, false, false);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping)
        {
            return MoveAxis(target, 0, endValue, duration, true, snapping);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return MoveAxis(target, 1, endValue, duration, true, false);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return new Tweener(target, duration, () =>
            {
                Quaternion start = target.rotation;
                Quaternion end = Quaternion.Euler(endValue);
                return f => target.rotation = Quaternion.Slerp(start, end, f);
            });
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Quaternion start = target.localRotation;
                Quaternion end = Quaternion.Euler(endValue);
                return f => target.localRotation = Quaternion.Slerp(start, end, f);
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 start = target.localScale;
                return f => target.localScale = start + (endValue - start) * f;
            });
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        // 只改变一个轴（0=x 1=y 2=z）的世界或本地坐标
        private static Tweener MoveAxis(Transform target, int axis, float endValue, float duration, bool local, bool snapping)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 position = local ? target.localPosition : target.position;
                float start = axis == 0 ? position.x : axis == 1 ? position.y : position.z;
                return f =>
                {
                    float value = start + (endValue - start) * f;
                    if (snapping) value = MathF.Round(value);
                    Vector3 p = local ? target.localPosition : target.position;
                    if (axis == 0) p.x = value; else if (axis == 1) p.y = value; else p.z = value;
                    if (local) target.localPosition = p; else target.position = p;
                };
            });
        }
    }

    // 隐藏的驱动物体：每帧推进顶层的补间（引擎重置后重新创建）
    internal class DOTweenDriver : MonoBehaviour
    {
        private static DOTweenDriver instance;
        private readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween tween)
        {
            if (instance == null) instance = new GameObject("[DOTween]").AddComponent<DOTweenDriver>();
            instance.tweens.Add(tween);
        }

        void Update()
        {
            float dt = Time.deltaTime;
            foreach (Tween tween in tweens.ToArray())
            {
                if (!tween.isNested && !tween.isDone) tween.Advance(dt);
                if (tween.isNested || tween.isDone) tweens.Remove(tween);
            }
        }
    }
}
