// Stand-in for DOTween (DG.Tweening): the DOTween entry point, its enums and delegates, and the hidden
// component that drives every running tween once a frame. Tweens start on the first update after they
// are created; the component lives on a DontDestroyOnLoad object made on first use (made again if it was
// destroyed, which forgets every running tween).
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental
    }

    public enum RotateMode
    {
        Fast,
        FastBeyond360,
        WorldAxisAdd,
        LocalAxisAdd
    }

    public enum UpdateType
    {
        /// <summary>
        /// DOTween also has UpdateType.Manual, which DOTween.ManualUpdate drives. This stub defines
        /// no such value.
        /// </summary>
        Normal,
        Late,
        Fixed
    }

    public enum AxisConstraint
    {
        None = 0,
        X = 2,
        Y = 4,
        Z = 8
    }

    public static class DOTween
    {
        /// <summary>The ease of new tweeners (sequences are linear).</summary>
        public static Ease defaultEaseType = Ease.OutQuad;

        // The live tweens.
        private static readonly List<Tween> s_tweens = new List<Tween>();
        private static DOTweenComponent s_component;

        public static Sequence Sequence()
        {
            Sequence sequence = new Sequence();
            Register(sequence);
            return sequence;
        }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Register(TweenPlugins.FloatTweener(getter, setter, endValue, duration));
        }

        public static TweenerCore<Color, Color, ColorOptions> ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            return Register(TweenPlugins.AlphaTweener(getter, setter, endValue, duration));
        }

        /// <summary>Kills the tweens whose target or id is the given one; with complete, they reach their end first.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (Tween tween in Matching(targetOrId))
            {
                if (tween.m_active)
                {
                    tween.DoKill(complete);
                    count++;
                }
            }
            return count;
        }

        /// <summary>Whether a live tween, not at its end, has that target or id (and, if asked, is playing).</summary>
        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
        {
            foreach (Tween tween in Matching(targetOrId))
            {
                if (!tween.m_completed && (!alsoCheckIfIsPlaying || tween.IsPlaying()))
                {
                    return true;
                }
            }
            return false;
        }

        private static List<Tween> Matching(object targetOrId)
        {
            List<Tween> found = new List<Tween>();
            if (targetOrId == null)
            {
                return found;
            }
            foreach (Tween tween in s_tweens)
            {
                if (tween.m_active && (SameKey(tween.target, targetOrId) || SameKey(tween.id, targetOrId)))
                {
                    found.Add(tween);
                }
            }
            return found;
        }

        // Unity objects match by reference (two destroyed objects would otherwise be Equal); other ids by value.
        private static bool SameKey(object key, object wanted)
        {
            return ReferenceEquals(key, wanted) || (key != null && !(key is UnityEngine.Object) && key.Equals(wanted));
        }

        internal static T Register<T>(T tween) where T : Tween
        {
            if (s_component == null || !s_component.gameObject.scene.isLoaded)
            {
                s_tweens.Clear();
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                s_component = go.AddComponent<DOTweenComponent>();
            }
            tween.m_createdFrame = Time.frameCount;
            s_tweens.Add(tween);
            return tween;
        }

        internal static void Unregister(Tween tween)
        {
            s_tweens.Remove(tween);
        }

        internal static void Forget(DOTweenComponent component)
        {
            if (ReferenceEquals(component, s_component))
            {
                s_tweens.Clear();
                s_component = null;
            }
        }

        internal static void Update(UpdateType updateType, float deltaTime, float unscaledDeltaTime)
        {
            foreach (Tween tween in s_tweens.ToArray())
            {
                if (!tween.m_active || tween.m_updateType != updateType || tween.m_createdFrame == Time.frameCount)
                {
                    continue;
                }
                if (tween.target is UnityEngine.Object unityTarget && unityTarget == null)
                {
                    tween.DoKill(false);
                    continue;
                }
                if (!tween.m_playing)
                {
                    continue;
                }
                try
                {
                    tween.Tick(tween.m_isIndependentUpdate ? unscaledDeltaTime : deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    tween.DoKill(false);
                }
            }
        }

        /// <summary>Runs a callback of the game; what it throws is logged and stops nothing else.</summary>
        internal static void Invoke(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>The hidden behaviour that updates the tweens each frame.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Update(UpdateType.Normal, Time.deltaTime, Time.unscaledDeltaTime);
        }

        private void LateUpdate()
        {
            DOTween.Update(UpdateType.Late, Time.deltaTime, Time.unscaledDeltaTime);
        }

        // The player calls FixedUpdate once a frame while time runs.
        private void FixedUpdate()
        {
            DOTween.Update(UpdateType.Fixed, Time.deltaTime, Time.unscaledDeltaTime);
        }

        private void OnDestroy()
        {
            DOTween.Forget(this);
        }
    }
}
