// Stand-in for DOTween's plug-ins and their options (DG.Tweening.Plugins.Options): how a float, a colour
// (or only its alpha), a vector (or one of its axes), a rotation and a punch go from start to end.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions
    {
        public bool snapping;
    }

    public struct ColorOptions
    {
        /// <summary>Only the alpha is tweened; the colour keeps whatever r, g and b it has meanwhile.</summary>
        public bool alphaOnly;
    }

    public struct VectorOptions
    {
        /// <summary>Only this axis is tweened (None: all of them).</summary>
        public AxisConstraint axisConstraint;
        public bool snapping;
    }

    public struct QuaternionOptions
    {
        public RotateMode rotateMode;
    }
}

namespace DG.Tweening
{
    /// <summary>Makes the tweeners of each kind of value.</summary>
    internal static class TweenPlugins
    {
        // Exactly b at the end, whatever float error a + (b - a) would give.
        private static float Lerp(float a, float b, float p) => p == 1f ? b : a + (b - a) * p;

        private static Vector3 Lerp(Vector3 a, Vector3 b, float p) => new Vector3(Lerp(a.x, b.x, p), Lerp(a.y, b.y, p), Lerp(a.z, b.z, p));

        private static float Snap(float value, bool snapping) => snapping ? (float)Math.Round(value) : value;

        private static Vector3 Snap(Vector3 v, bool snapping) => snapping ? new Vector3(Snap(v.x, true), Snap(v.y, true), Snap(v.z, true)) : v;

        internal static TweenerCore<float, float, FloatOptions> FloatTweener(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration, new FloatOptions(),
                t => t.startValue = t.getter(),
                (t, p) => Snap(Lerp(t.startValue, t.endValue, p), t.plugOptions.snapping));
        }

        internal static TweenerCore<Color, Color, ColorOptions> ColorTweener(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return new TweenerCore<Color, Color, ColorOptions>(getter, setter, endValue, duration, new ColorOptions(),
                t => t.startValue = t.getter(),
                (t, p) =>
                {
                    Color a = t.startValue;
                    Color b = t.endValue;
                    float alpha = Lerp(a.a, b.a, p);
                    if (t.plugOptions.alphaOnly)
                    {
                        Color current = t.getter();
                        return new Color(current.r, current.g, current.b, alpha);
                    }
                    return new Color(Lerp(a.r, b.r, p), Lerp(a.g, b.g, p), Lerp(a.b, b.b, p), alpha);
                });
        }

        internal static TweenerCore<Color, Color, ColorOptions> AlphaTweener(DOGetter<Color> getter, DOSetter<Color> setter, float endAlpha, float duration)
        {
            TweenerCore<Color, Color, ColorOptions> tweener = ColorTweener(getter, setter, new Color(0f, 0f, 0f, endAlpha), duration);
            tweener.plugOptions.alphaOnly = true;
            return tweener;
        }

        internal static TweenerCore<Vector3, Vector3, VectorOptions> Vector3Tweener(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue,
            float duration, AxisConstraint axis = AxisConstraint.None, bool snapping = false)
        {
            VectorOptions options = new VectorOptions { axisConstraint = axis, snapping = snapping };
            return new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration, options,
                t => t.startValue = t.getter(),
                (t, p) =>
                {
                    Vector3 value = Snap(Lerp(t.startValue, t.endValue, p), t.plugOptions.snapping);
                    AxisConstraint only = t.plugOptions.axisConstraint;
                    if (only == AxisConstraint.None)
                    {
                        return value;
                    }
                    Vector3 current = t.getter();
                    return new Vector3(only == AxisConstraint.X ? value.x : current.x, only == AxisConstraint.Y ? value.y : current.y,
                        only == AxisConstraint.Z ? value.z : current.z);
                });
        }

        internal static TweenerCore<Vector2, Vector2, VectorOptions> Vector2Tweener(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue,
            float duration, bool snapping = false)
        {
            return new TweenerCore<Vector2, Vector2, VectorOptions>(getter, setter, endValue, duration, new VectorOptions { snapping = snapping },
                t => t.startValue = t.getter(),
                (t, p) => Snap(Lerp(t.startValue, t.endValue, p), t.plugOptions.snapping));
        }

        /// <summary>Fast turns the short way to the end angles, FastBeyond360 by the whole difference (so -360 is a full
        /// turn); the Add modes turn by the end value about the world or the local axes.</summary>
        internal static TweenerCore<Quaternion, Vector3, QuaternionOptions> RotationTweener(DOGetter<Quaternion> getter, DOSetter<Quaternion> setter,
            Vector3 endValue, float duration, RotateMode mode)
        {
            return new TweenerCore<Quaternion, Vector3, QuaternionOptions>(getter, setter, endValue, duration, new QuaternionOptions { rotateMode = mode },
                t =>
                {
                    t.startValue = t.getter().eulerAngles;
                    if (t.plugOptions.rotateMode == RotateMode.Fast)
                    {
                        Vector3 s = t.startValue;
                        Vector3 e = t.endValue;
                        t.endValue = new Vector3(s.x + DeltaAngle(s.x, e.x), s.y + DeltaAngle(s.y, e.y), s.z + DeltaAngle(s.z, e.z));
                    }
                },
                (t, p) =>
                {
                    switch (t.plugOptions.rotateMode)
                    {
                        case RotateMode.WorldAxisAdd:
                            return Quaternion.Euler(t.endValue * p) * Quaternion.Euler(t.startValue);
                        case RotateMode.LocalAxisAdd:
                            return Quaternion.Euler(t.startValue) * Quaternion.Euler(t.endValue * p);
                        default:
                            return Quaternion.Euler(Lerp(t.startValue, t.endValue, p));
                    }
                });
        }

        // The signed difference from one angle to another, between -180 and 180.
        private static float DeltaAngle(float from, float to)
        {
            float delta = (to - from) % 360f;
            if (delta > 180f)
            {
                delta -= 360f;
            }
            else if (delta < -180f)
            {
                delta += 360f;
            }
            return delta;
        }

        /// <summary>Shakes around the start by the punch, back and forth about vibrato times while it dies down,
        /// and is back at the start at the end. Elasticity is how far it goes the other way (0 to 1).</summary>
        internal static TweenerCore<Vector2, Vector2, VectorOptions> PunchTweener(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 punch,
            float duration, int vibrato, float elasticity, bool snapping)
        {
            float bounce = Mathf.Clamp01(elasticity);
            return new TweenerCore<Vector2, Vector2, VectorOptions>(getter, setter, punch, duration, new VectorOptions { snapping = snapping },
                t => t.startValue = t.getter(),
                (t, p) =>
                {
                    if (p <= 0f || p >= 1f)
                    {
                        return t.startValue;
                    }
                    float wave = Mathf.Sin(p * Mathf.PI * Math.Max(1, vibrato));
                    if (wave < 0f)
                    {
                        wave *= bounce;
                    }
                    Vector2 offset = t.endValue * (wave * (1f - p));
                    return Snap(t.startValue + offset, t.plugOptions.snapping);
                });
        }
    }
}
