// Stand-in for DOTween's tweens (DG.Tweening): Tween with its timeline (delay, loops, completion, kill),
// Tweener and TweenerCore<T1, T2, TPlugOptions> that move a value between its start and end, and Sequence
// that places tweens and callbacks on a timeline and drives them itself.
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
        public float timeScale = 1f;
        public TweenCallback onComplete;
        public TweenCallback onKill;
        public TweenCallback onStart;
        public TweenCallback onUpdate;

        internal Ease m_ease;
        internal float m_overshoot = 1.70158f;
        internal int m_loops = 1;
        internal LoopType m_loopType;
        internal float m_delay;
        internal float m_delayElapsed;
        internal UpdateType m_updateType = UpdateType.Normal;
        internal bool m_isIndependentUpdate;
        internal bool m_autoKill = true;
        internal Sequence m_parent;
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

        /// <summary>Reads the start values, on the first update after the delay.</summary>
        internal abstract void Startup();

        /// <summary>Shows the tween at this time of this loop (loop 0 is the first).</summary>
        internal abstract void Render(int loop, float loopTime);

        /// <summary>Makes the tween ready to play its timeline again (a sequence restarting its loop).</summary>
        internal virtual void Rewound()
        {
            m_completed = false;
        }

        internal bool IsBackward(int loop) => m_loopType == LoopType.Yoyo && loop % 2 == 1;

        /// <summary>One update of a top-level tween: its delay first, then its timeline.</summary>
        internal void Tick(float deltaTime)
        {
            deltaTime *= timeScale;
            if (m_delayElapsed < m_delay)
            {
                m_delayElapsed += deltaTime;
                if (m_delayElapsed < m_delay - Epsilon)
                {
                    return;
                }
                deltaTime = Math.Max(0f, m_delayElapsed - m_delay);
                m_delayElapsed = m_delay;
            }
            MoveTo(m_position + deltaTime, false);
            if (m_completed && m_autoKill)
            {
                DoKill(false);
            }
        }

        /// <summary>Puts the tween at a time after its delay, across its loops; fires OnComplete when it gets to its end.</summary>
        internal void MoveTo(float to, bool jumping)
        {
            if (!m_started)
            {
                m_started = true;
                Startup();
                DOTween.Invoke(onStart);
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
            DOTween.Invoke(onUpdate);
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
            OnKilled();
            DOTween.Invoke(onKill);
        }

        internal virtual void OnKilled() { }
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
            public Tween tween;
            public TweenCallback callback;
        }

        private readonly List<Item> m_items = new List<Item>();
        private float m_duration;
        private float m_lastStart;
        private float m_renderedTime = -1f;
        private int m_renderedLoop;

        internal Sequence()
        {
            m_ease = Ease.Linear;
        }

        internal override float LoopDuration => m_duration;

        internal Sequence DoAppend(Tween tween) => DoInsert(m_duration, tween);

        /// <summary>Places the tween at the start of the one added last.</summary>
        internal Sequence DoJoin(Tween tween) => DoInsert(m_lastStart, tween);

        internal Sequence DoInsert(float atPosition, Tween tween)
        {
            if (!Adopt(tween))
            {
                return this;
            }
            AddItem(new Item { position = atPosition, tween = tween });
            m_lastStart = atPosition;
            m_duration = Math.Max(m_duration, atPosition + tween.m_delay + tween.FullDuration);
            return this;
        }

        internal Sequence DoAppendInterval(float interval)
        {
            m_duration += interval;
            return this;
        }

        internal Sequence DoPrependInterval(float interval)
        {
            foreach (Item item in m_items)
            {
                item.position += interval;
            }
            m_lastStart += interval;
            m_duration += interval;
            return this;
        }

        internal Sequence DoAppendCallback(TweenCallback callback) => DoInsertCallback(m_duration, callback);

        internal Sequence DoInsertCallback(float atPosition, TweenCallback callback)
        {
            if (callback != null)
            {
                AddItem(new Item { position = atPosition, callback = callback });
                m_duration = Math.Max(m_duration, atPosition);
            }
            return this;
        }

        private bool Adopt(Tween tween)
        {
            if (tween == null || !tween.m_active || tween.m_parent != null || tween.m_started || ReferenceEquals(tween, this))
            {
                Debug.LogWarning("DOTween: a tween that is killed, started or already nested can't be added to a Sequence.");
                return false;
            }
            DOTween.Unregister(tween);
            tween.m_parent = this;
            tween.m_loops = Math.Max(1, tween.m_loops);
            return true;
        }

        // Kept in order of position; items at the same position stay in the order they were added.
        private void AddItem(Item item)
        {
            int index = m_items.FindLastIndex(i => i.position <= item.position) + 1;
            m_items.Insert(index, item);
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
                    RewindItems();
                    m_renderedTime = -1f;
                }
                m_renderedLoop = loop;
            }
            RenderSpan(m_renderedTime, t);
            m_renderedTime = t;
        }

        private static bool Reached(float position, float time) => time >= position - Epsilon;

        private static bool ReachedBackward(float position, float time) => time <= position + Epsilon;

        /// <summary>Moves the timeline from one time to another: the nested tweens follow, the callbacks passed fire in order.</summary>
        private void RenderSpan(float from, float to)
        {
            bool forward = to >= from;
            for (int n = 0; n < m_items.Count && m_active; n++)
            {
                Item item = m_items[forward ? n : m_items.Count - 1 - n];
                if (item.callback != null)
                {
                    bool passed = forward
                        ? Reached(item.position, to) && !Reached(item.position, from)
                        : ReachedBackward(item.position, to) && !ReachedBackward(item.position, from);
                    if (passed && !m_jumping)
                    {
                        DOTween.Invoke(item.callback);
                    }
                }
                else if (item.tween.m_active)
                {
                    // A nested tween starts (and reads its start value) when the timeline gets to it, after its delay.
                    Tween nested = item.tween;
                    float start = item.position + nested.m_delay;
                    if (nested.m_started || Reached(start, to))
                    {
                        nested.MoveTo(Mathf.Clamp(to - start, 0f, nested.FullDuration), m_jumping);
                    }
                }
            }
        }

        private void RewindItems()
        {
            foreach (Item item in m_items)
            {
                item.tween?.Rewound();
            }
        }

        internal override void Rewound()
        {
            base.Rewound();
            RewindItems();
            m_renderedTime = -1f;
            m_renderedLoop = 0;
        }

        internal override void OnKilled()
        {
            foreach (Item item in m_items)
            {
                item.tween?.DoKill(false);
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
