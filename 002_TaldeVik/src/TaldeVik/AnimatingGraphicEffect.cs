/*
 * Base for switchable UI effects that drive a MaskableGraphic's color along an AnimationCurve.
 * Activate plays AnimateIn, counting elapsed time up to _duration; Deactivate plays
 * ReverseAnimation, counting it back down. Each stops any running animation first, and both
 * continue from the current _timeElapsed, so switching midway reverses smoothly. Subclasses turn
 * CurveValue into a color in GraphicAdjustAction, and children can copy the result.
 */
using TaldeVik;
using UnityEngine;
using UnityEngine.UI;

namespace TaldeVik
{
    public abstract class AnimatingGraphicEffect : BasicSwitchComponent, ISwitchable
    {
        [SerializeField]
        [Tooltip("How long will this animation last")]
        protected float _duration;

        [SerializeField]
        [Tooltip("The interpolation of the animation.")]
        protected AnimationCurve _curve;

        [Tooltip("Do we deactivate the game object when the deactivation animation is complete")]
        [SerializeField]
        protected bool _deactivateGameObject;

        [SerializeField]
        [Tooltip("Will children be affected by this animation?")]
        protected bool _affectChildren = true;

        [SerializeField]
        [Tooltip("Set the time elapse to 1 implying that item is active and setting the values accordingly")]
        protected bool _fastForwardToActiveState;

        protected MaskableGraphic _graphic;
        protected float _timeElapsed;

        protected float CurveValue
        {
            // Elapsed time is normalized by duration; for example, duration 2 and elapsed 0.5
            // evaluate the curve at 0.25.
            get { return _curve.Evaluate(_timeElapsed / _duration); }
        }

        protected void Start()
        {
            _graphic = GetComponent<MaskableGraphic>();
            if (_fastForwardToActiveState)
            {
                // Sets elapsed time to 1 second, which equals the end of the curve only when
                // _duration is 1.
                _timeElapsed = 1.0f;
            }
        }

        protected abstract void GraphicAdjustAction();

        protected virtual System.Collections.IEnumerator ReverseAnimation()
        {
            // AnimateIn can overshoot _duration by one frame, so the reverse is clamped to start
            // from the curve's end.
            _timeElapsed = Mathf.Min(_timeElapsed, _duration);

            // Counts down from the elapsed time (at most _duration) to just below zero, applying the
            // curve every frame.
            while (_timeElapsed >= 0)
            {
                // The value is applied before subtracting, so the last frame applied is at an
                // elapsed time of at least zero. The loop exits once time goes negative.
                GraphicAdjustAction();
                if (_affectChildren)
                {
                    UpdateChildren();
                }
                _timeElapsed -= Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            if (_deactivateGameObject)
            {
                gameObject.SetActive(false);
            }
        }

        protected virtual System.Collections.IEnumerator AnimateIn()
        {
            if (_deactivateGameObject)
            {
                gameObject.SetActive(true);
            }
            while (_timeElapsed < _duration)
            {
                // Applied before adding, so the last applied value is from just before _duration.
                // The exact end of the curve may never be applied.
                GraphicAdjustAction();
                if (_affectChildren)
                {
                    UpdateChildren();
                }
                _timeElapsed += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
        }

        protected virtual void UpdateChildren()
        {
            // The result includes this object's own graphic and skips inactive children. The whole
            // color is copied, not only the animated channel.
            var graphics = GetComponentsInChildren<MaskableGraphic>();
            foreach (var item in graphics)
            {
                item.color = _graphic.color;
            }
        }

        public override void Activate()
        {
            // _graphic is set in Start, so calls made before Start are ignored completely,
            // including the base switch logic.
            if (_graphic == null)
                return;

            base.Activate();
            StopAllCoroutines();

            // Coroutines can't start on an inactive object, so it is activated first.
            gameObject.SetActive(true);
            StartCoroutine(AnimateIn());
        }

        public override void Deactivate()
        {
            if (_graphic == null)
                return;

            base.Deactivate();
            StopAllCoroutines();
            StartCoroutine(ReverseAnimation());
        }
    }
}
