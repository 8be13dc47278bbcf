// Stand-in for DOTween: a tween sets its end value at once and calls its OnComplete on the next frame.
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        internal TweenCallback onComplete;
        /// <summary>
        /// The callback is read only when the frame passes, so a call to OnComplete right after
        /// construction still fires; real DOTween fires it only after the duration.
        /// </summary>
        internal Tween() => Engine.NextFrame(() => onComplete?.Invoke());
    }

    public class Tweener : Tween { }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOAnchorMin(this RectTransform target, Vector2 endValue, float duration)
        {
            target.anchorMin = endValue;
            return new Tweener();
        }

        public static Tweener DOAnchorMax(this RectTransform target, Vector2 endValue, float duration)
        {
            target.anchorMax = endValue;
            return new Tweener();
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            target.anchoredPosition = new Vector2(target.anchoredPosition.x, endValue);
            return new Tweener();
        }

        // A punch returns to where it started.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f) => new Tweener();
    }
}
