/*
 * Keeps placedTransform on a horizontal circle of the given radius around this object, at the
 * point a quarter turn to one side of the direction toward the main camera. It also turns
 * placedTransform to face away from the camera. In play mode, a coroutine started through
 * StartPersistentCoroutine recomputes this every frame. In edit mode, the gizmos draw the circle,
 * then either mark the computed point or, with runInEditor, move placedTransform itself.
 */
using System.Collections;
using UnityEngine;

public class OrbitalHoverMover : Coroutiner
{
    [SerializeField]
    private float radius;

    [SerializeField]
    private Transform placedTransform = null;

    [SerializeField]
    private bool isLeft = false;

    [SerializeField]
    private bool runInEditor = false;

    private void Start()
    {
        StartPersistentCoroutine(PositionIconCoroutine());
    }

    private IEnumerator PositionIconCoroutine()
    {
        while (true)
        {
            if (Camera.main != null)
            {
                UpdateTransformPosition(Camera.main.transform.position);
            }

            yield return null;
        }
    }

    private void UpdateTransformPosition(Vector3 viewpoint)
    {
        Vector3 pos = DetermineIconPosition(viewpoint);
        // Points from the viewpoint to the icon, so the icon's forward faces away from the camera.
        Vector3 forward = pos - viewpoint;
        if (placedTransform != null)
        {
            placedTransform.position = pos;
            placedTransform.forward = forward;
        }
    }


    private Vector3 DetermineIconPosition(Vector3 viewpoint)
    {
        Vector3 anchorPos = transform.position;
        // Flattening the camera position to the anchor's height keeps the offset in the horizontal
        // plane.
        Vector3 sameYAsCamera = new Vector3(viewpoint.x, anchorPos.y, viewpoint.z);

        Vector3 toCamera = (sameYAsCamera - anchorPos);
        // Example: with the camera along +z, isLeft turns (0,0,d) by 90 degrees to +x, and
        // otherwise to -x.
        Vector3 rotated = Quaternion.Euler(0f, (isLeft ? 90 : -90), 0f) * toCamera;
        // When the camera is straight above the anchor, this is zero and the icon sits on the
        // anchor.
        Vector3 normalizedRotated = Vector3.Normalize(rotated);

        return transform.position + normalizedRotated * radius;
    }

    private void OnDrawGizmos()
    {
        //No coroutine runs in editor
        if (!Application.isPlaying)
        {
            //Draw a circle
            for (int i = 0; i < 360; i++)
            {
                // Draws 360 one-degree segments in the XZ plane.
                float angle = i * Mathf.Deg2Rad;
                Vector3 point1 = new Vector3(Mathf.Cos(angle) * radius, 0, Mathf.Sin(angle) * radius);
                point1 += transform.position;
                angle = (i + 1) * Mathf.Deg2Rad;
                Vector3 point2 = new Vector3(Mathf.Cos(angle) * radius, 0, Mathf.Sin(angle) * radius);
                point2 += transform.position;

                Gizmos.color = Color.blue;
                Gizmos.DrawLine(point1, point2);
                Gizmos.color = Color.white;
            }

            Vector3 cameraPos = Camera.current.transform.position;
            if (placedTransform == null)
            {
                Vector3 pos = DetermineIconPosition(cameraPos);
                Gizmos.DrawWireSphere(pos, 1f);
            }
            else
            {
                if (runInEditor)
                {
                    UpdateTransformPosition(cameraPos);
                }
            }
        }

    }
}
