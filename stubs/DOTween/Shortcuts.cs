// Stand-in for DOTween's shortcuts (DG.Tweening.ShortcutExtensions, DOTweenModuleUI, DOTweenModuleSprite):
// the DO... extension methods that tween a component's value, with the component as the tween's target.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>Starts a shortcut's tween with its target.</summary>
        internal static T Run<T>(T tween, object target) where T : Tween
        {
            tween.target = target;
            return DOTween.Register(tween);
        }

        private static TweenerCore<Vector3, Vector3, VectorOptions> Move(Transform t, Vector3 end, float duration, AxisConstraint axis, bool snapping)
            => Run(TweenPlugins.Vector3Tweener(() => t.position, v => t.position = v, end, duration, axis, snapping), t);

        private static TweenerCore<Vector3, Vector3, VectorOptions> LocalMove(Transform t, Vector3 end, float duration, AxisConstraint axis, bool snapping)
            => Run(TweenPlugins.Vector3Tweener(() => t.localPosition, v => t.localPosition = v, end, duration, axis, snapping), t);

        private static TweenerCore<Vector3, Vector3, VectorOptions> Scale(Transform t, Vector3 end, float duration, AxisConstraint axis)
            => Run(TweenPlugins.Vector3Tweener(() => t.localScale, v => t.localScale = v, end, duration, axis), t);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Move(target, endValue, duration, AxisConstraint.None, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => Move(target, new Vector3(0f, endValue, 0f), duration, AxisConstraint.Y, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => LocalMove(target, endValue, duration, AxisConstraint.None, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => LocalMove(target, new Vector3(endValue, 0f, 0f), duration, AxisConstraint.X, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => LocalMove(target, new Vector3(0f, endValue, 0f), duration, AxisConstraint.Y, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
            => Scale(target, endValue, duration, AxisConstraint.None);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
            => Scale(target, new Vector3(endValue, endValue, endValue), duration, AxisConstraint.None);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleX(this Transform target, float endValue, float duration)
            => Scale(target, new Vector3(endValue, 0f, 0f), duration, AxisConstraint.X);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleY(this Transform target, float endValue, float duration)
            => Scale(target, new Vector3(0f, endValue, 0f), duration, AxisConstraint.Y);

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Run(TweenPlugins.RotationTweener(() => target.rotation, q => target.rotation = q, endValue, duration, mode), target);

        /// <summary>
        /// DOTween first checks that the material has the property, logging it and returning null
        /// when it does not; this stub makes the tween anyway.
        /// </summary>
        public static TweenerCore<float, float, FloatOptions> DOFloat(this Material target, float endValue, string property, float duration)
            => Run(TweenPlugins.FloatTweener(() => target.GetFloat(property), v => target.SetFloat(property, v), endValue, duration), target);

        public static TweenerCore<float, float, FloatOptions> DOOrthoSize(this Camera target, float endValue, float duration)
            => Run(TweenPlugins.FloatTweener(() => target.orthographicSize, v => target.orthographicSize = v, endValue, duration), target);

        /// <summary>Kills the tweens whose target (or id) is this component.</summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration)
            => ShortcutExtensions.Run(TweenPlugins.AlphaTweener(() => target.color, c => target.color = c, endValue, duration), target);

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic target, Color endValue, float duration)
            => ShortcutExtensions.Run(TweenPlugins.ColorTweener(() => target.color, c => target.color = c, endValue, duration), target);

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Image target, float endValue, float duration) => ((Graphic)target).DOFade(endValue, duration);

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Image target, Color endValue, float duration) => ((Graphic)target).DOColor(endValue, duration);

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Text target, float endValue, float duration) => ((Graphic)target).DOFade(endValue, duration);

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Text target, Color endValue, float duration) => ((Graphic)target).DOColor(endValue, duration);

        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
            => ShortcutExtensions.Run(TweenPlugins.FloatTweener(() => target.alpha, a => target.alpha = a, endValue, duration), target);

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => ShortcutExtensions.Run(TweenPlugins.Vector2Tweener(() => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, snapping), target);

        /// <summary>Shakes the anchored position around where it is by the punch; it is back there at the end.</summary>
        public static Tweener DOPunchAnchorPos(this RectTransform target, Vector2 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false)
            => ShortcutExtensions.Run(TweenPlugins.PunchTweener(() => target.anchoredPosition, v => target.anchoredPosition = v, punch, duration, vibrato, elasticity, snapping), target);
    }

    public static class DOTweenModuleSprite
    {
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration)
            => ShortcutExtensions.Run(TweenPlugins.AlphaTweener(() => target.color, c => target.color = c, endValue, duration), target);
    }
}
