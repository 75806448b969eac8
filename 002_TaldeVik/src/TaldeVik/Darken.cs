/*
 * Sets the graphic's red, green and blue to the curve value, keeping its alpha; 0 gives black and
 * 1 gives white.
 */
using UnityEngine;

namespace TaldeVik
{
    public class Darken : AnimatingGraphicEffect
    {
        protected void Start()
        {
            base.Start();
        }

        protected override void GraphicAdjustAction()
        {
            _graphic.color = new Color(CurveValue, CurveValue, CurveValue, _graphic.color.a);
        }
    }
}
