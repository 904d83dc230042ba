// Stand-in for DOTween's chained settings and controls (DG.Tweening.TweenSettingsExtensions and
// TweenExtensions): SetEase, SetLoops, SetUpdate, SetId, OnComplete, Goto and IsPlaying, and the Sequence
// builders AppendInterval and AppendCallback.
using System;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static Sequence AppendInterval(this Sequence s, float interval) => s.DoAppendInterval(interval);
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) => s.DoAppendCallback(callback);

        // Applies a setting to the tween (if there is one) and gives it back for the next call of the chain.
        private static T With<T>(T t, Action<T> set) where T : Tween
        {
            // Only null is skipped in this stub, so settings still reach a killed tween; DOTween
            // also returns an inactive tween unchanged.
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

        /// <summary>Loops -1 is forever. Once the tween has started, its loops stay as they are.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            return With(t, x =>
            {
                if (!x.m_started)
                {
                    x.m_loops = loops < 0 ? -1 : Math.Max(1, loops);
                    x.m_loopType = loopType;
                }
            });
        }

        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween
        {
            return With(t, x =>
            {
                x.m_updateType = updateType;
                x.m_isIndependentUpdate = isIndependentUpdate;
            });
        }

        public static T SetId<T>(this T t, object id) where T : Tween => With(t, x => x.id = id);

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween => With(t, x => x.onComplete = action);
    }

    public static class TweenExtensions
    {
        /// <summary>Jumps to a time (across loops) and shows it; the tween is then paused unless andPlay.
        /// A Sequence's own callbacks on the way are not fired; reaching the end fires OnComplete.</summary>
        public static void Goto(this Tween t, float to, bool andPlay = false)
        {
            if (t == null || !t.m_active)
            {
                return;
            }
            t.MoveTo(to, true);
            if (!t.m_active)
            {
                return;
            }
            t.m_playing = andPlay && !t.m_completed;
            if (t.m_completed)
            {
                t.DoKill(false);
            }
        }

        public static bool IsPlaying(this Tween t) => t != null && t.m_active && t.m_playing && !t.m_completed;
    }
}
