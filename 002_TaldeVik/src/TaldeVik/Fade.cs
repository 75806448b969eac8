/*
 * Drives the graphic's alpha from the curve and keeps its color. When _autoSetAlphaToCurveValue is
 * on, Start applies the curve at the initial elapsed time (0, or 1 if fast-forwarded).
 */
using UnityEngine;
using UnityEngine.UI;

namespace TaldeVik
{
    public class Fade : AnimatingGraphicEffect
    {
        [SerializeField]
        private bool _autoSetAlphaToCurveValue = true;

        protected void Start()
        {
            base.Start();
            if (_autoSetAlphaToCurveValue)
                GraphicAdjustAction();
        }

        protected override void GraphicAdjustAction()
        {
            _graphic.color = new Color(_graphic.color.r, _graphic.color.g, _graphic.color.b, CurveValue);
        }
    }
}
