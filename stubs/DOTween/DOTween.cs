/* Stand-in for DOTween (DG.Tweening): tweens, sequences and delayed calls driven by a hidden
 * "[DOTween]" object's Update. Only the members the game calls are here. Written from DOTween's
 * public behaviour: default ease OutQuad, start values taken when a tween starts (its first
 * update), SetRelative adds the end value to the start value, and tweens whose target is a
 * destroyed UnityEngine.Object are killed silently (safe mode). */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease
    {
        Linear,
        OutQuad,
        InOutQuart,
        InOutCirc,
        InOutBack,
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
    }

    /// <summary>Base of every tween: timing, loops and callbacks. Subclasses apply a position.</summary>
    public abstract class Tween
    {
        public TweenCallback onComplete;
        public TweenCallback onUpdate;
        public object target;

        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal bool isRelative;
        internal bool ignoreTimeScale;
        internal bool active = true;
        internal bool started;
        internal float elapsed;

        /// <summary>Captures start values; called once, on the tween's first update.</summary>
        internal virtual void Startup() { }

        /// <summary>Puts the tween at a position (0..duration) inside loop number loopIndex.</summary>
        internal abstract void Goto(float position, int loopIndex);

        internal bool TargetDestroyed => target is UnityEngine.Object o && !o;

        /// <summary>Advances by dt: apply value, onUpdate, then onComplete once when finished.</summary>
        internal void Step(float dt)
        {
            if (!active) return;
            if (TargetDestroyed) { active = false; return; }
            if (!started) { started = true; Startup(); if (!active) return; }

            elapsed += dt;
            bool finished = loops >= 0 && (duration <= 0f || elapsed >= duration * Math.Max(loops, 1));
            if (finished)
            {
                GotoEnd();
            }
            else
            {
                if (loops < 0 && duration > 0f && elapsed >= duration * 2f)
                {
                    // Endless loops: keep the clock small while keeping the loop parity.
                    elapsed %= duration * 2f;
                }
                int loopIndex = duration > 0f ? (int)(elapsed / duration) : 0;
                Goto(elapsed - loopIndex * duration, loopIndex);
            }
            if (!active) return;
            Invoke(onUpdate);
            if (finished && active)
            {
                active = false;
                Invoke(onComplete);
            }
        }

        /// <summary>Jumps to the end of the last loop (of the first loop when endless).</summary>
        internal void GotoEnd()
        {
            int lastLoop = Math.Max(loops, 1) - 1;
            Goto(duration, lastLoop);
        }

        /// <summary>Jumps to the end and calls onComplete, then the tween is dead.</summary>
        internal void Complete()
        {
            if (!active) return;
            if (TargetDestroyed) { active = false; return; }
            if (!started) { started = true; Startup(); }
            elapsed = duration * Math.Max(loops, 1);
            GotoEnd();
            if (!active) return;
            active = false;
            Invoke(onComplete);
        }

        /// <summary>Eased 0..1 progress of one loop; Yoyo loops with an odd index run backward.</summary>
        internal float Progress(float position, int loopIndex)
        {
            float t = duration > 0f ? position / duration : 1f;
            if (t > 1f) t = 1f;
            if (loopType == LoopType.Yoyo && (loopIndex & 1) == 1) t = 1f - t;
            return EaseFunctions.Evaluate(ease, t);
        }

        internal static void Invoke(TweenCallback callback)
        {
            if (callback == null) return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                // As in DOTween's safe mode, an error in a callback is logged as a warning and the
                // tween goes on.
                Debug.LogWarning("DOTween: an error inside a tween callback was taken care of: " + e);
            }
        }

        internal void Kill(bool complete)
        {
            if (complete) Complete();
            active = false;
        }
    }

    /// <summary>A tween that moves one value.</summary>
    public abstract class Tweener : Tween
    {
    }

    /// <summary>Tweener for a value of type T, read and written through a getter and a setter.</summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly DOGetter<T> _getter;
        private readonly DOSetter<T> _setter;
        private readonly T _endValue;
        private readonly Func<T, T, T> _add;
        private readonly Func<T, T, float, T> _lerp;
        private T _from;
        private T _to;

        internal ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, T> add, Func<T, T, float, T> lerp)
        {
            _getter = getter;
            _setter = setter;
            _endValue = endValue;
            _add = add;
            _lerp = lerp;
            this.duration = duration;
        }

        internal override void Startup()
        {
            _from = _getter();
            _to = isRelative ? _add(_from, _endValue) : _endValue;
        }

        internal override void Goto(float position, int loopIndex)
        {
            _setter(_lerp(_from, _to, Progress(position, loopIndex)));
        }
    }

    /// <summary>A timeline of intervals and callbacks.</summary>
    public sealed class Sequence : Tween
    {
        private readonly List<float> _times = new List<float>();
        private readonly List<TweenCallback> _callbacks = new List<TweenCallback>();
        private int _nextCallback;
        private int _loopIndex;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        public Sequence AppendInterval(float interval)
        {
            if (interval > 0f) duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            _times.Add(duration);
            _callbacks.Add(callback);
            return this;
        }

        internal override void Goto(float position, int loopIndex)
        {
            if (loopIndex != _loopIndex)
            {
                // A new loop fires the remaining callbacks of the old one, then starts over.
                FireUpTo(float.PositiveInfinity);
                _loopIndex = loopIndex;
                _nextCallback = 0;
            }
            FireUpTo(position);
        }

        private void FireUpTo(float position)
        {
            while (active && _nextCallback < _callbacks.Count && _times[_nextCallback] <= position)
            {
                var callback = _callbacks[_nextCallback];
                _nextCallback++;
                Invoke(callback);
            }
        }
    }

    /// <summary>The hidden object whose Update drives every tween.</summary>
    internal sealed class DOTweenRunner : MonoBehaviour
    {
        private void Update()
        {
            DOTween.StepAll(Time.deltaTime, Time.unscaledDeltaTime);
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> _tweens = new List<Tween>();
        private static DOTweenRunner _runner;

        public static void Init()
        {
            EnsureRunner();
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Add(new ValueTweener<float>(getter, setter, endValue, duration, AddFloat, LerpFloat), null);
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence(), null);
        }

        internal static T Add<T>(T tween, object target) where T : Tween
        {
            EnsureRunner();
            tween.target = target;
            _tweens.Add(tween);
            return tween;
        }

        /// <summary>Kills the live tweens whose target is the given object, completing them first if asked.</summary>
        internal static int KillTarget(object target, bool complete)
        {
            // Walk a copy: completing a tween can run callbacks that create or kill tweens.
            int killed = 0;
            var snapshot = _tweens.ToArray();
            foreach (var tween in snapshot)
            {
                if (!tween.active || !ReferenceEquals(tween.target, target)) continue;
                tween.Kill(complete);
                killed++;
            }
            return killed;
        }

        internal static void StepAll(float deltaTime, float unscaledDeltaTime)
        {
            // Tweens created while stepping wait for the next frame; they stay in the list.
            int count = _tweens.Count;
            for (int i = 0; i < count; i++)
            {
                var tween = _tweens[i];
                try
                {
                    tween.Step(tween.ignoreTimeScale ? unscaledDeltaTime : deltaTime);
                }
                catch (Exception e)
                {
                    // As in DOTween's safe mode, a tween whose value can no longer be read or
                    // written is killed, and the others go on.
                    tween.active = false;
                    Debug.LogWarning("DOTween: a tween was killed because it failed: " + e.Message);
                }
            }
            _tweens.RemoveAll(t => !t.active);
        }

        private static void EnsureRunner()
        {
            if (!_runner)
            {
                // Tweens die with the runner that drove them.
                _tweens.Clear();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _runner = go.AddComponent<DOTweenRunner>();
            }
        }

        internal static float AddFloat(float a, float b) => a + b;
        internal static float LerpFloat(float a, float b, float t) => a + (b - a) * t;
        internal static Vector3 AddVector3(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        internal static Vector3 LerpVector3(Vector3 a, Vector3 b, float t) =>
            new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
    }

    public static class DOVirtual
    {
        /// <summary>Calls callback once after delay seconds (unscaled time by default, as in DOTween).</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var sequence = DOTween.Sequence().AppendInterval(delay).AppendCallback(callback);
            sequence.ignoreTimeScale = ignoreTimeScale;
            return sequence;
        }
    }

    /// <summary>Robert Penner's easing equations, t in 0..1.</summary>
    internal static class EaseFunctions
    {
        private const float BackOvershoot = 1.70158f;

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.OutQuad:
                    return -t * (t - 2f);
                case Ease.InOutQuart:
                    if (t < 0.5f) return 8f * t * t * t * t;
                    t -= 1f;
                    return 1f - 8f * t * t * t * t;
                case Ease.InOutCirc:
                    t *= 2f;
                    if (t < 1f) return -0.5f * ((float)Math.Sqrt(1f - t * t) - 1f);
                    t -= 2f;
                    return 0.5f * ((float)Math.Sqrt(1f - t * t) + 1f);
                case Ease.InOutBack:
                    float s = BackOvershoot * 1.525f;
                    t *= 2f;
                    if (t < 1f) return 0.5f * (t * t * ((s + 1f) * t - s));
                    t -= 2f;
                    return 0.5f * (t * t * ((s + 1f) * t + s) + 2f);
                default:
                    return t;
            }
        }
    }

    /// <summary>Settings chained after creating a tween.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>loops = -1 loops forever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops < 0 ? -1 : (loops == 0 ? 1 : loops);
            t.loopType = loopType;
            return t;
        }

        public static T SetRelative<T>(this T t) where T : Tween
        {
            t.isRelative = true;
            return t;
        }
    }

    /// <summary>Shortcuts on Transform, RectTransform and any Component.</summary>
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Add(new ValueTweener<Vector3>(() => target.position, v => target.position = v,
                endValue, duration, DOTween.AddVector3, DOTween.LerpVector3), target);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Add(new ValueTweener<Vector3>(() => target.localPosition, v => target.localPosition = v,
                endValue, duration, DOTween.AddVector3, DOTween.LerpVector3), target);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOTween.Add(new ValueTweener<Vector3>(() => target.localScale, v => target.localScale = v,
                new Vector3(endValue, endValue, endValue), duration, DOTween.AddVector3, DOTween.LerpVector3), target);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return DOTween.Add(new ValueTweener<float>(
                () => target.anchoredPosition.x,
                x => { var p = target.anchoredPosition; p.x = x; target.anchoredPosition = p; },
                endValue, duration, DOTween.AddFloat, DOTween.LerpFloat), target);
        }

        /// <summary>Kills the tweens whose target is this component; complete = true first jumps them to their end.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.KillTarget(target, complete);
        }
    }

    /// <summary>Shortcuts on SpriteRenderer.</summary>
    public static class ShortcutExtensions43
    {
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return DOTween.Add(new ValueTweener<float>(
                () => target.color.a,
                a => { var c = target.color; c.a = a; target.color = c; },
                endValue, duration, DOTween.AddFloat, DOTween.LerpFloat), target);
        }
    }

    /// <summary>Shortcuts on UI graphics and texts.</summary>
    public static class ShortcutExtensions46
    {
        public static Tweener DOFade(this UnityEngine.UI.Graphic target, float endValue, float duration)
        {
            return DOTween.Add(new ValueTweener<float>(
                () => target.color.a,
                a => { var c = target.color; c.a = a; target.color = c; },
                endValue, duration, DOTween.AddFloat, DOTween.LerpFloat), target);
        }

        /// <summary>
        /// Writes endValue into the text character by character over the tween, overwriting the
        /// old text from the left; with SetRelative the characters are appended to the old text.
        /// </summary>
        public static Tweener DOText(this UnityEngine.UI.Text target, string endValue, float duration)
        {
            return DOTween.Add(new TextTweener(target, endValue ?? "", duration), target);
        }
    }

    internal sealed class TextTweener : Tweener
    {
        private readonly UnityEngine.UI.Text _text;
        private readonly string _endValue;
        private string _from;

        internal TextTweener(UnityEngine.UI.Text text, string endValue, float duration)
        {
            _text = text;
            _endValue = endValue;
            this.duration = duration;
        }

        internal override void Startup()
        {
            _from = _text.text ?? "";
        }

        internal override void Goto(float position, int loopIndex)
        {
            float p = Progress(position, loopIndex);
            int shown = Clamp((int)Math.Round(_endValue.Length * p), 0, _endValue.Length);
            string head = _endValue.Substring(0, shown);
            if (isRelative)
            {
                _text.text = _from + head;
                return;
            }
            // New characters overwrite the old text from the left while the total length moves
            // from the old length to the new one, so the tween ends on exactly endValue.
            int total = (int)Math.Round(_from.Length + (_endValue.Length - _from.Length) * p);
            int oldEnd = Clamp(total, shown, _from.Length);
            _text.text = shown < oldEnd ? head + _from.Substring(shown, oldEnd - shown) : head;
        }

        private static int Clamp(int v, int min, int max) => v < min ? min : (v > max ? max : v);
    }
}
