// Stand-in for DOTween's chained settings and controls (DG.Tweening.TweenSettingsExtensions and
// TweenExtensions): SetEase, SetLoops, SetUpdate, SetId, SetDelay, OnComplete... and Goto, Kill, Play,
// Pause, Complete, IsActive, IsPlaying. The Sequence builders (Append, AppendInterval...) are on Sequence.
using System;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static Sequence Append(this Sequence s, Tween t) => s.DoAppend(t);
        public static Sequence Join(this Sequence s, Tween t) => s.DoJoin(t);
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) => s.DoInsert(atPosition, t);
        public static Sequence AppendInterval(this Sequence s, float interval) => s.DoAppendInterval(interval);
        public static Sequence PrependInterval(this Sequence s, float interval) => s.DoPrependInterval(interval);
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) => s.DoAppendCallback(callback);
        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback) => s.DoInsertCallback(atPosition, callback);

        // Applies a setting to the tween (if there is one) and gives it back for the next call of the chain.
        private static T With<T>(T t, Action<T> set) where T : Tween
        {
            if (t != null)
            {
                set(t);
            }
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween => With(t, x => x.m_ease = ease);

        /// <summary>The overshoot is how far the Back eases go beyond the end (or the number of flashes of the Flash eases).</summary>
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            return With(t, x =>
            {
                x.m_ease = ease;
                x.m_overshoot = overshoot;
            });
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween => t.SetLoops(loops, LoopType.Restart);

        /// <summary>Loops -1 is forever. Once the tween has started or is in a sequence, its loops stay as they are.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            return With(t, x =>
            {
                if (!x.m_started && x.m_parent == null)
                {
                    x.m_loops = loops < 0 ? -1 : Math.Max(1, loops);
                    x.m_loopType = loopType;
                }
            });
        }

        /// <summary>An independent tween runs on unscaled time: it goes on while Time.timeScale is 0.</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween => t.SetUpdate(UpdateType.Normal, isIndependentUpdate);

        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween
        {
            return With(t, x =>
            {
                x.m_updateType = updateType;
                x.m_isIndependentUpdate = isIndependentUpdate;
            });
        }

        public static T SetId<T>(this T t, object id) where T : Tween => With(t, x => x.id = id);

        public static T SetTarget<T>(this T t, object target) where T : Tween => With(t, x => x.target = target);

        public static T SetDelay<T>(this T t, float delay) where T : Tween => With(t, x => x.m_delay = x.m_started ? x.m_delay : delay);

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween => With(t, x => x.m_autoKill = autoKillOnCompletion);

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween => With(t, x => x.onComplete = action);

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween => With(t, x => x.onStart = action);

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween => With(t, x => x.onUpdate = action);

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween => With(t, x => x.onKill = action);
    }

    public static class TweenExtensions
    {
        /// <summary>Jumps to a time (after the delay, across loops) and shows it; the tween is then paused unless andPlay.
        /// A Sequence's own callbacks on the way are not fired; reaching the end fires OnComplete.</summary>
        public static void Goto(this Tween t, float to, bool andPlay = false)
        {
            if (t == null || !t.m_active)
            {
                return;
            }
            t.m_delayElapsed = t.m_delay;
            t.MoveTo(to, true);
            if (!t.m_active)
            {
                return;
            }
            t.m_playing = andPlay && !t.m_completed;
            if (t.m_completed && t.m_autoKill && t.m_parent == null)
            {
                t.DoKill(false);
            }
        }

        /// <summary>Stops the tween; with complete it first jumps to its end and fires OnComplete.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            t?.DoKill(complete);
        }

        /// <summary>Jumps to the end and fires OnComplete (no effect on infinite loops).</summary>
        public static void Complete(this Tween t)
        {
            if (t == null || !t.m_active || t.m_loops < 0)
            {
                return;
            }
            t.Goto(t.FullDuration);
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.m_active && !t.m_completed)
            {
                t.m_playing = true;
            }
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null && t.m_active)
            {
                t.m_playing = false;
            }
            return t;
        }

        public static bool IsActive(this Tween t) => t != null && t.m_active;

        public static bool IsPlaying(this Tween t) => t != null && t.m_active && t.m_playing && !t.m_completed;

        /// <summary>The length of one loop, or of all of them (infinite loops: Infinity).</summary>
        public static float Duration(this Tween t, bool includeLoops = true)
        {
            return t == null ? 0f : includeLoops ? t.FullDuration : t.LoopDuration;
        }
    }
}
