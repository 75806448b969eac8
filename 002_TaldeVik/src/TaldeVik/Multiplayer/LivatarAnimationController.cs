/*
 * Each frame, feeds the look direction, in local space, to the animator: its y component goes to
 * xRotation and its x component to yRotation.
 */
using UnityEngine;

namespace TaldeVik.Multiplayer
{
    public class LivatarAnimationController : MonoBehaviour
    {
        private Animator animator;
        private Vector3 lookVector;

        public void Init(Animator animator)
        {
            this.animator = animator;
        }

        public void SetLookVector(Vector3 lookVector)
        {
            this.lookVector = lookVector;
        }

        private void Update()
        {
            Vector3 lookDirection = transform.InverseTransformDirection(lookVector);
            // A look behind is turned at most 90 degrees from forward; for example, (0.71, 0,
            // -0.71) becomes (1, 0, 0).
            if(Vector3.Dot(Vector3.forward, lookDirection) < 0)
                lookDirection = Vector3.RotateTowards(Vector3.forward, lookDirection, Mathf.PI / 2, 1f);

            animator.SetFloat("xRotation", lookDirection.y);
            animator.SetFloat("yRotation", lookDirection.x);
        }
    }
}
