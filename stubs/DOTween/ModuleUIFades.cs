// Stand-in for DOTween's shortcuts of a CanvasGroup's alpha and a RectTransform's size, run on
// the frame loop's game time like the other tweens.
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTweenModuleUIFades
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.To(() => target.alpha, v => target.alpha = v, endValue, duration);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            var start = target.sizeDelta;
            return DOTween.To(() => 0f, f => target.sizeDelta = new Vector2(start.x + (endValue.x - start.x) * f, start.y + (endValue.y - start.y) * f), 1f, duration);
        }
    }
}
