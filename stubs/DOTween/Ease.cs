// Stand-in for DOTween's eases (DG.Tweening.Ease): the usual easing equations over a normalized time.
// The Back eases take the overshoot of SetEase(ease, overshoot); for the Flash eases it is the number of flashes.
using System;

namespace DG.Tweening
{
    /// <summary>
    /// Unlike DOTween's Ease, this stub has no Circ or Elastic eases and none of DOTween's internal
    /// values, so the members from InBack on carry other numbers than in DOTween.
    /// </summary>
    public enum Ease
    {
        Unset,
        Linear,
        InSine,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        InQuart,
        OutQuart,
        InOutQuart,
        InQuint,
        OutQuint,
        InOutQuint,
        InExpo,
        OutExpo,
        InOutExpo,
        InBack,
        OutBack,
        InOutBack,
        InBounce,
        OutBounce,
        InOutBounce,
        Flash,
        InFlash,
        OutFlash,
        InOutFlash
    }

    internal static class EaseCurves
    {
        private const double HalfPi = Math.PI / 2.0;

        /// <summary>The eased value of t (0 to 1): 0 at the start and exactly 1 at the end.</summary>
        internal static float Evaluate(Ease ease, float time, float overshoot)
        {
            if (time <= 0f)
            {
                return 0f;
            }
            if (time >= 1f)
            {
                return 1f;
            }
            double t = time;
            double s = overshoot;
            switch (ease)
            {
                case Ease.Linear: return time;
                case Ease.InSine: return (float)(1.0 - Math.Cos(t * HalfPi));
                case Ease.OutSine: return (float)Math.Sin(t * HalfPi);
                case Ease.InOutSine: return (float)(-0.5 * (Math.Cos(Math.PI * t) - 1.0));
                case Ease.InQuad: return (float)InPower(t, 2);
                case Ease.OutQuad: return (float)OutPower(t, 2);
                case Ease.InOutQuad: return (float)InOutPower(t, 2);
                case Ease.InCubic: return (float)InPower(t, 3);
                case Ease.OutCubic: return (float)OutPower(t, 3);
                case Ease.InOutCubic: return (float)InOutPower(t, 3);
                case Ease.InQuart: return (float)InPower(t, 4);
                case Ease.OutQuart: return (float)OutPower(t, 4);
                case Ease.InOutQuart: return (float)InOutPower(t, 4);
                case Ease.InQuint: return (float)InPower(t, 5);
                case Ease.OutQuint: return (float)OutPower(t, 5);
                case Ease.InOutQuint: return (float)InOutPower(t, 5);
                case Ease.InExpo: return (float)Math.Pow(2.0, 10.0 * (t - 1.0));
                case Ease.OutExpo: return (float)(1.0 - Math.Pow(2.0, -10.0 * t));
                case Ease.InOutExpo:
                    return (float)(t < 0.5 ? 0.5 * Math.Pow(2.0, 20.0 * t - 10.0) : 1.0 - 0.5 * Math.Pow(2.0, -20.0 * t + 10.0));
                case Ease.InBack: return (float)(t * t * ((s + 1.0) * t - s));
                case Ease.OutBack:
                    t -= 1.0;
                    return (float)(t * t * ((s + 1.0) * t + s) + 1.0);
                case Ease.InOutBack:
                    s *= 1.525;
                    t *= 2.0;
                    if (t < 1.0)
                    {
                        return (float)(0.5 * (t * t * ((s + 1.0) * t - s)));
                    }
                    t -= 2.0;
                    return (float)(0.5 * (t * t * ((s + 1.0) * t + s) + 2.0));
                case Ease.InBounce: return (float)(1.0 - OutBounce(1.0 - t));
                case Ease.OutBounce: return (float)OutBounce(t);
                case Ease.InOutBounce:
                    return (float)(t < 0.5 ? 0.5 * (1.0 - OutBounce(1.0 - 2.0 * t)) : 0.5 * (1.0 + OutBounce(2.0 * t - 1.0)));
                case Ease.Flash: return (float)Flash(t, overshoot);
                case Ease.InFlash: return (float)(Flash(t, overshoot) * t);
                case Ease.OutFlash: return (float)(1.0 - (1.0 - Flash(t, overshoot)) * (1.0 - t));
                case Ease.InOutFlash:
                    double edge = Math.Abs(2.0 * t - 1.0);
                    return (float)(Flash(t, overshoot) * (1.0 - edge) + t * edge);
                default:
                    return (float)OutPower(t, 2);
            }
        }

        private static double InPower(double t, int power) => Math.Pow(t, power);

        private static double OutPower(double t, int power) => 1.0 - Math.Pow(1.0 - t, power);

        private static double InOutPower(double t, int power)
        {
            return t < 0.5 ? 0.5 * Math.Pow(2.0 * t, power) : 1.0 - 0.5 * Math.Pow(2.0 - 2.0 * t, power);
        }

        private static double OutBounce(double t)
        {
            const double n = 7.5625;
            const double d = 2.75;
            if (t < 1.0 / d)
            {
                return n * t * t;
            }
            if (t < 2.0 / d)
            {
                t -= 1.5 / d;
                return n * t * t + 0.75;
            }
            if (t < 2.5 / d)
            {
                t -= 2.25 / d;
                return n * t * t + 0.9375;
            }
            t -= 2.625 / d;
            return n * t * t + 0.984375;
        }

        /// <summary>Goes to 1 and back to 0 as many times as the flashes (the overshoot, rounded), ending at 1.</summary>
        private static double Flash(double t, float flashes)
        {
            // For any count this tends to 1 at t = 1 (2 flashes: |sin(1.5π)| = 1), and Evaluate
            // gives 1 there, unlike DOTween, where an even number of flashes ends on the start
            // value; DOTween's period argument for these eases is not taken here either.
            int count = Math.Max(1, (int)Math.Round(flashes));
            return Math.Abs(Math.Sin(t * Math.PI * (count - 0.5)));
        }
    }
}
