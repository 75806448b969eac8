/*
 * A switch component that plays one Animator state on activation and another on deactivation, each
 * after the base switch behaviour has run.
 */
namespace TaldeVik
{
    using UnityEngine;

    public class SwitchAnimation : BasicSwitchComponent
    {
        [SerializeField]
        [Tooltip("The object that will peform the animation. If none is selected then this will be the default")]
        private Animator _animatingObject;

        [SerializeField]
        [Tooltip("The animation that will play when activated")]
        private string _activateAnimationState = "Activate";

        [SerializeField]
        [Tooltip("The animation that will play when deactivated")]
        private string _deactivateAnimationState = "Deactivate";

        private void Awake()
        {
            // Check if animating object is not set and set it to itself if it has an Animator attatch to it
            if (_animatingObject == null && GetComponent<Animator>() != null)
            {
                _animatingObject = GetComponent<Animator>();
            }
        }

        /// <summary>
        /// Activate and Deactivate need an Animator, either assigned or found on this object in
        /// Awake. The state names must match states in its controller.
        /// </summary>
        public override void Activate()
        {
            base.Activate();
            _animatingObject.Play(_activateAnimationState);
        }

        public override void Deactivate()
        {
            base.Deactivate();
            _animatingObject.Play(_deactivateAnimationState);
        }
    }
}
