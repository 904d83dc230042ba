// Stand-in for DOTween's tweens (DG.Tweening): Tween with its timeline (loops, completion, kill),
// Tweener and TweenerCore<T1, T2, TPlugOptions> that move a value between its start and end, and Sequence
// that places intervals and callbacks on a timeline.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        // Frame steps add up to a duration with a little float error; a time this close counts as reached.
        internal const float Epsilon = 0.0001f;

        public object id;
        public object target;
        public TweenCallback onComplete;

        internal Ease m_ease;
        internal float m_overshoot = 1.70158f;
        internal int m_loops = 1;
        internal LoopType m_loopType;
        internal UpdateType m_updateType = UpdateType.Normal;
        internal bool m_isIndependentUpdate;
        internal int m_createdFrame;

        internal bool m_active = true;
        internal bool m_playing = true;
        internal bool m_started;
        internal bool m_completed;
        internal float m_position;
        internal bool m_jumping;

        internal Tween() { }

        /// <summary>The length of one loop.</summary>
        internal abstract float LoopDuration { get; }

        internal float FullDuration => m_loops < 0 ? float.PositiveInfinity : LoopDuration * m_loops;

        /// <summary>Reads the start values, on the first update.</summary>
        internal abstract void Startup();

        /// <summary>Shows the tween at this time of this loop (loop 0 is the first).</summary>
        internal abstract void Render(int loop, float loopTime);

        internal bool IsBackward(int loop) => m_loopType == LoopType.Yoyo && loop % 2 == 1;

        /// <summary>One update of a tween: its timeline moves on; at its end it is killed.</summary>
        internal void Tick(float deltaTime)
        {
            MoveTo(m_position + deltaTime, false);
            if (m_completed)
            {
                DoKill(false);
            }
        }

        /// <summary>Puts the tween at a time, across its loops; fires OnComplete when it gets to its end.</summary>
        internal void MoveTo(float to, bool jumping)
        {
            if (!m_started)
            {
                m_started = true;
                Startup();
            }
            float loopDuration = LoopDuration;
            bool complete = m_loops >= 0 && to >= FullDuration - Epsilon;
            int loop = 0;
            float loopTime = 0f;
            if (complete)
            {
                to = FullDuration;
                loop = Math.Max(0, m_loops - 1);
                loopTime = loopDuration;
            }
            else if (loopDuration > 0f)
            {
                to = Math.Max(0f, to);
                loop = (int)((to + Epsilon) / loopDuration);
                loopTime = Math.Max(0f, to - loop * loopDuration);
            }
            m_position = to;
            m_jumping = jumping;
            Render(loop, loopTime);
            m_jumping = false;
            if (!m_active)
            {
                return;
            }
            if (complete && !m_completed)
            {
                m_completed = true;
                m_playing = false;
                DOTween.Invoke(onComplete);
            }
        }

        /// <summary>Stops the tween for good; with complete, it reaches its end (and fires OnComplete) first.</summary>
        internal void DoKill(bool complete)
        {
            if (!m_active)
            {
                return;
            }
            if (complete && m_loops >= 0 && !m_completed)
            {
                MoveTo(FullDuration, true);
            }
            if (!m_active)
            {
                return;
            }
            m_active = false;
            m_playing = false;
            DOTween.Unregister(this);
        }
    }

    public abstract class Tweener : Tween
    {
        internal float m_duration;

        internal Tweener()
        {
            m_ease = DOTween.defaultEaseType;
        }

        internal override float LoopDuration => m_duration;

        /// <summary>Sets the value at this progress: 0 is the start, 1 the end (beyond 1 for incremental loops).</summary>
        internal abstract void Apply(float progress);

        internal override void Render(int loop, float loopTime)
        {
            bool backward = IsBackward(loop);
            float eased;
            if (m_duration <= 0f)
            {
                eased = backward ? 0f : 1f;
            }
            else
            {
                float t = backward ? m_duration - loopTime : loopTime;
                eased = EaseCurves.Evaluate(m_ease, t / m_duration, m_overshoot);
            }
            Apply(m_loopType == LoopType.Incremental ? loop + eased : eased);
        }
    }

    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float position;
            public TweenCallback callback;
        }

        private readonly List<Item> m_items = new List<Item>();
        private float m_duration;
        private float m_renderedTime = -1f;
        private int m_renderedLoop;

        internal Sequence()
        {
            m_ease = Ease.Linear;
        }

        internal override float LoopDuration => m_duration;

        internal Sequence DoAppendInterval(float interval)
        {
            m_duration += interval;
            return this;
        }

        // The items stay in order of position: each is appended at the end of the timeline.
        internal Sequence DoAppendCallback(TweenCallback callback)
        {
            if (callback != null)
            {
                m_items.Add(new Item { position = m_duration, callback = callback });
            }
            return this;
        }

        internal override void Startup() { }

        internal override void Render(int loop, float loopTime)
        {
            float t = IsBackward(loop) ? m_duration - loopTime : loopTime;
            if (m_ease != Ease.Linear && m_duration > 0f)
            {
                t = EaseCurves.Evaluate(m_ease, t / m_duration, m_overshoot) * m_duration;
            }
            if (loop != m_renderedLoop)
            {
                // Finish the loop that was playing, then start the new one where a loop starts.
                float end = IsBackward(m_renderedLoop) ? 0f : m_duration;
                RenderSpan(m_renderedTime, end);
                if (m_loopType == LoopType.Yoyo)
                {
                    m_renderedTime = end;
                }
                else
                {
                    m_renderedTime = -1f;
                }
                m_renderedLoop = loop;
            }
            RenderSpan(m_renderedTime, t);
            m_renderedTime = t;
        }

        private static bool Reached(float position, float time) => time >= position - Epsilon;

        private static bool ReachedBackward(float position, float time) => time <= position + Epsilon;

        /// <summary>Moves the timeline from one time to another: the callbacks passed fire in order.</summary>
        private void RenderSpan(float from, float to)
        {
            bool forward = to >= from;
            for (int n = 0; n < m_items.Count && m_active; n++)
            {
                Item item = m_items[forward ? n : m_items.Count - 1 - n];
                bool passed = forward
                    ? Reached(item.position, to) && !Reached(item.position, from)
                    : ReachedBackward(item.position, to) && !ReachedBackward(item.position, from);
                if (passed && !m_jumping)
                {
                    DOTween.Invoke(item.callback);
                }
            }
        }
    }
}

namespace DG.Tweening.Core
{
    /// <summary>A tweener of a value of type T1, tweened as T2 (e.g. a rotation as Euler angles), with its plug-in's options.</summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        public T2 startValue;
        public T2 endValue;
        public TPlugOptions plugOptions;
        public DOGetter<T1> getter;
        public DOSetter<T1> setter;

        // The plug-in: what Startup reads into startValue (and may adjust endValue), and the value at a progress.
        private readonly Action<TweenerCore<T1, T2, TPlugOptions>> m_startup;
        private readonly Func<TweenerCore<T1, T2, TPlugOptions>, float, T1> m_evaluate;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, TPlugOptions options,
            Action<TweenerCore<T1, T2, TPlugOptions>> startup, Func<TweenerCore<T1, T2, TPlugOptions>, float, T1> evaluate)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            plugOptions = options;
            m_duration = Math.Max(0f, duration);
            m_startup = startup;
            m_evaluate = evaluate;
        }

        internal override void Startup() => m_startup(this);

        internal override void Apply(float progress) => setter(m_evaluate(this, progress));
    }
}
