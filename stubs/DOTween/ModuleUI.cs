// Stand-in for DOTween's UI shortcuts (DOTweenModuleUI): tweens of a ScrollRect's normalized positions,
// of an Image's fill amount, of a Slider's value and of a Text typed out up to its new string.
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOHorizontalNormalizedPos(this ScrollRect target, float endValue, float duration)
        {
            return DOTween.To(() => target.horizontalNormalizedPosition, v => target.horizontalNormalizedPosition = v, endValue, duration);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return DOTween.To(() => target.fillAmount, v => target.fillAmount = v, endValue, duration);
        }

        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.value, v => target.value = snapping ? (float)System.Math.Round(v) : v, endValue, duration);
        }

        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true)
        {
            return DOTween.To(() => 0f, f => target.text = endValue.Substring(0, (int)(endValue.Length * f)), 1f, duration);
        }

        public static Tweener DOVerticalNormalizedPos(this ScrollRect target, float endValue, float duration)
        {
            return DOTween.To(() => target.verticalNormalizedPosition, v => target.verticalNormalizedPosition = v, endValue, duration);
        }
    }
}
