/*
 * Each frame, once Initialize has supplied a rotation controller and an animator is assigned, this
 * drives the avatar's look animation and keeps its butt bone pinned to buttParent. For instances
 * that are not locally controlled, the controller's forward direction is written into the
 * animator's look parameters. Until Initialize runs, Update does nothing. In the editor, a wire
 * sphere is drawn at each entry in drawPositions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Obsolete]
public class LivatarAnimationController : MonoBehaviour
{
    [SerializeField]
    public Transform headTransform;
    [SerializeField]
    Transform buttTransform;
    [SerializeField]
    Animator animator;
    [SerializeField]
    SkinnedMeshRenderer mesh;
    [HideInInspector]
    public Transform buttParent;

    private Transform localTransformController;

    List<Vector3> drawPositions = new List<Vector3>();
    private bool isLocallyControlled;

    public void Initialize(Transform newLocalRotationController, bool isLocallyControlled)
    {
        this.localTransformController = newLocalRotationController;
        this.isLocallyControlled = isLocallyControlled;
    }

    void Update()
    {
        if (animator != null && localTransformController != null)
        {
            if (!isLocallyControlled)
            {
                var newVector = localTransformController.forward;
                // When the controller faces against world forward (negative dot product), the
                // vector is instead turned from this object's forward toward it by at most PI/2
                // radians (90 degrees), with length change capped at 1.
                newVector = Vector3.Dot(Vector3.forward, newVector) < 0f ? Vector3.RotateTowards(transform.forward, newVector, Mathf.PI / 2f, 1f) : newVector;
                // The vertical component feeds xRotation and the sideways component feeds
                // yRotation.
                animator.SetFloat("xRotation", newVector.y);
                animator.SetFloat("yRotation", newVector.x);
            }
            if (buttParent != null)
            {
                // The whole object shifts by the gap between buttParent and buttTransform, so
                // buttTransform lands on buttParent; e.g. buttParent at (0,1,0) and buttTransform
                // at (0,0.8,0.1) move this object by (0,0.2,-0.1).
                transform.position += (buttParent.position - buttTransform.position);
                transform.localRotation = Quaternion.identity;
            }
        }
    }

    void OnDrawGizmos()
    {
        foreach (Vector3 position in this.drawPositions)
        {
            Gizmos.DrawWireSphere(position, .5f);
        }
    }
}
