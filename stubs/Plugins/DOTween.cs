// Stand-in for the DOTween tweening plug-in (DG.Tweening): tweens and sequences run on the loop's time
// (DOTween.Update is called by the engine loop). Values move linearly; the ease is only stored.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        InBack,
        OutBack,
    }

    public delegate void TweenCallback();
    public delegate T DOGetter<T>();
    public delegate void DOSetter<T>(T value);

    /// <summary>Something that runs over a duration; the start value is captured on its first update.</summary>
    public abstract class Tween
    {
        internal float Duration;
        internal float Elapsed;
        internal bool Started;
        internal bool Done;
        /// <summary>
        /// Ease starts as Linear here and nothing reads it, while DOTween applies the ease that was
        /// set and gives new tweens its default ease, OutQuad.
        /// </summary>
        internal Ease Ease = Ease.Linear;
        internal TweenCallback OnUpdateCallback;
        internal TweenCallback OnCompleteCallback;

        /// <summary>Stops the tween where it is, without its OnComplete.</summary>
        public void Kill()
        {
            // Kill takes no complete flag here; DOTween's Kill(true) first sends the tween to its
            // end and fires OnComplete.
            Done = true;
        }

        /// <summary>Moves to the given time; returns false when it was stopped there (a destroyed target stops it quietly).</summary>
        internal bool Goto(float time)
        {
            if (TargetDestroyed())
            {
                Done = true;
                return false;
            }
            if (!Started)
            {
                Started = true;
                Begin();
            }
            bool complete = time >= Duration - 1e-4f;
            Elapsed = complete ? Duration : time;
            Apply(Elapsed);
            if (Done)
            {
                return false;
            }
            OnUpdateCallback?.Invoke();
            if (complete && !Done)
            {
                Done = true;
                OnCompleteCallback?.Invoke();
            }
            return true;
        }

        internal virtual bool TargetDestroyed() => false;
        internal abstract void Begin();
        internal abstract void Apply(float time);
    }

    /// <summary>A tween of one value between a captured start and an end.</summary>
    public class Tweener : Tween
    {
        internal UnityEngine.Object Target;
        internal Action Capture;
        internal Action<float> Set;

        internal override bool TargetDestroyed() => !ReferenceEquals(Target, null) && Target == null;
        internal override void Begin() => Capture();
        internal override void Apply(float time) => Set(Duration > 0 ? time / Duration : 1f);
    }

    /// <summary>A timeline that owns its tweens and callbacks (they do not run on their own).</summary>
    public class Sequence : Tween
    {
        private readonly List<(float At, Tween Tween, TweenCallback Callback)> _items = new List<(float, Tween, TweenCallback)>();
        private float _lastStart;
        private readonly HashSet<int> _fired = new HashSet<int>();

        /// <summary>Places the tween after the current end.</summary>
        public Sequence Append(Tween t)
        {
            _lastStart = Duration;
            return Insert(Duration, t);
        }

        /// <summary>Places the tween at the start of the last appended one.</summary>
        public Sequence Join(Tween t) => Insert(_lastStart, t);

        public Sequence AppendInterval(float interval)
        {
            Duration += interval;
            return this;
        }

        /// <summary>Fires the callback at the current end.</summary>
        public Sequence AppendCallback(TweenCallback callback)
        {
            _items.Add((Duration, null, callback));
            return this;
        }

        private Sequence Insert(float at, Tween t)
        {
            DOTween.Running.Remove(t);
            _items.Add((at, t, null));
            Duration = Math.Max(Duration, at + t.Duration);
            return this;
        }

        internal override void Begin()
        {
        }

        internal override void Apply(float time)
        {
            for (int i = 0; i < _items.Count && !Done; i++)
            {
                var item = _items[i];
                if (time < item.At - 1e-4f)
                {
                    continue;
                }
                if (item.Tween != null && !item.Tween.Done && !item.Tween.Goto(time - item.At))
                {
                    Done = true;
                }
                else if (item.Callback != null && _fired.Add(i))
                {
                    item.Callback();
                }
            }
        }
    }

    /// <summary>Creates tweens and runs them from the loop.</summary>
    public static class DOTween
    {
        internal static readonly List<Tween> Running = new List<Tween>();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Make(null, () => getter(), v => setter(v), endValue, duration, (a, b, k) => a + (b - a) * k);

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
            Make(null, () => getter(), v => setter(v), endValue, duration,
                (a, b, k) => new Color(a.r + (b.r - a.r) * k, a.g + (b.g - a.g) * k, a.b + (b.b - a.b) * k, a.a + (b.a - a.a) * k));

        public static Sequence Sequence()
        {
            Sequence s = new Sequence();
            Running.Add(s);
            return s;
        }

        internal static Tweener Make<T>(UnityEngine.Object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            T start = default(T);
            Tweener t = new Tweener { Target = target, Duration = duration };
            t.Capture = () => start = get();
            t.Set = k => set(lerp(start, end, k));
            Running.Add(t);
            return t;
        }

        internal static Tweener Float(UnityEngine.Object target, Func<float> get, Action<float> set, float end, float duration) =>
            Make(target, get, set, end, duration, (a, b, k) => a + (b - a) * k);

        internal static Tweener Vector(UnityEngine.Object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration) =>
            Make(target, get, set, end, duration, (a, b, k) => a + (b - a) * k);

        /// <summary>One step of the loop: advances every running tween; an exception in a callback is logged and kills that tween.</summary>
        internal static void Update(float dt)
        {
            foreach (Tween t in Running.ToArray())
            {
                try
                {
                    if (!t.Done)
                    {
                        t.Goto(t.Elapsed + dt);
                    }
                }
                catch (Exception e)
                {
                    t.Done = true;
                    Debug.LogException(e);
                }
            }
            Running.RemoveAll(t => t.Done);
        }

        internal static void Clear()
        {
            Running.Clear();
        }
    }

    /// <summary>Chained settings, as the plug-in offers them.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.Ease = ease;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.OnUpdateCallback = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.OnCompleteCallback = action;
            return t;
        }
    }

    /// <summary>Shortcut tweens on engine objects; each is stopped quietly when its target is destroyed.</summary>
    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform t, float endValue, float duration) =>
            DOScale(t, new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
            DOTween.Vector(t, () => t.localScale, v => t.localScale = v, endValue, duration);

        public static Tweener DOScaleY(this Transform t, float endValue, float duration) =>
            DOTween.Float(t, () => t.localScale.y, v => t.localScale = new Vector3(t.localScale.x, v, t.localScale.z), endValue, duration);

        public static Tweener DOMoveZ(this Transform t, float endValue, float duration) =>
            DOTween.Float(t, () => t.position.z, v => t.position = new Vector3(t.position.x, t.position.y, v), endValue, duration);

        public static Tweener DOLocalMoveZ(this Transform t, float endValue, float duration) =>
            DOTween.Float(t, () => t.localPosition.z, v => t.localPosition = new Vector3(t.localPosition.x, t.localPosition.y, v), endValue, duration);

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration) =>
            DOTween.Vector(t, () => t.anchoredPosition, v => t.anchoredPosition = v, endValue, duration);

        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration) =>
            DOTween.Float(t, () => t.anchoredPosition.x, v => t.anchoredPosition = new Vector2(v, t.anchoredPosition.y), endValue, duration);

        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration) =>
            DOTween.Float(t, () => t.anchoredPosition.y, v => t.anchoredPosition = new Vector2(t.anchoredPosition.x, v), endValue, duration);

        public static Tweener DOFade(this Graphic g, float endValue, float duration) =>
            DOTween.Float(g, () => g.color.a, v => g.color = new Color(g.color.r, g.color.g, g.color.b, v), endValue, duration);

        public static Tweener DOFillAmount(this Image image, float endValue, float duration) =>
            DOTween.Float(image, () => image.fillAmount, v => image.fillAmount = v, endValue, duration);
    }
}
