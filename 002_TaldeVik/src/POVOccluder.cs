using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Slides a left and right glass occluder along this object's local X axis so their inner edges
/// follow the two edges of the current camera's horizontal field of view.
/// </summary>
public class POVOccluder : MonoBehaviour
{
    [SerializeField] private Occluder rOccluder;
    [SerializeField] private Occluder lOccluder;

    private Vector3 currentCameraPOV;
    private SolveTor.GameDatabase database;
    private SolveTor.GamePOV currentPOV;

    [System.Serializable]
    private class Occluder
    {
        /// The parent of the visible glass shader
        public Transform occluderTransform;

        /// The slider gizmo that this occluders direction is based on, this is not required if the occluders are parented to this component as they will move relative to it automatically.
        public Transform occluderEndPin;

        /// The scale of the glass, this should be the renderer with the glass mesh, not the empty with mesh component as the mesh will always be big
        public Renderer occluderRenderer;

        /// The distance between the occluderTransform transform and the occluderEndPin transform at the start of the scene, it is used to compare movement.
        [HideInInspector] public float baseDistance;

        /// <summary>
        /// Index into the renderer's materials array; it must be a valid slot or the refresh will
        /// throw.
        /// </summary>
        public int glassMaterialIndex = 1;
    }

    /// <summary>
    /// Generic collection of all occluders, Add new occluders here
    /// </summary>
    IEnumerable<Occluder> occluders
    {
        // Both occluders must be assigned in the inspector; Awake and RefreshOccluders dereference
        // each one without a null check.
        get
        {
            yield return rOccluder;
            yield return lOccluder;
        }
    }

    private void Awake()
    {
        // Each of the three inputs can arrive in any order, so each handler stores its value and
        // tries a refresh that only runs once all three are present.
        GameDataManager.instance.Subscribe("game|games", HandleDatabaseLoaded);
        LivatarManager.povChanged += HandlePOVChanged;
        POVManager.changedStadiumView += HandleChangedStadiumView;

        // Reparenting must happen before the base distance is measured, because it flattens
        // positions onto one axis and changes the distance.
        SetOccluderHierarchy();

        //Grab the base distance between the markers so that we can chart for movement later.
        foreach (Occluder occluder in this.occluders)
        {
            // A base distance of zero would make the later ratio divide by zero, so the glass and
            // its end pin must start apart.
            occluder.baseDistance = Vector3.Distance(occluder.occluderTransform.position, EndPinOf(occluder).position);
        }
    }

    private void OnDestroy()
    {
        GameDataManager.instance.Unsubscribe("game|games", HandleDatabaseLoaded);
        LivatarManager.povChanged -= HandlePOVChanged;
        POVManager.changedStadiumView -= HandleChangedStadiumView;
    }

    private void HandleDatabaseLoaded(SolveTor.Database database)
    {
        this.database = (SolveTor.GameDatabase)database;
        this.RefreshOccluders();
    }

    private void HandlePOVChanged(Vector3 newCameraPOV)
    {
        this.currentCameraPOV = newCameraPOV;
        this.RefreshOccluders();
    }

    private void HandleChangedStadiumView(SolveTor.GamePOV pov)
    {
        this.currentPOV = pov;
        this.RefreshOccluders();
    }

    private void RefreshOccluders()
    {
        // Vector3.zero stands for "no camera position received yet", so a camera placed exactly at
        // the world origin is never handled.
        if (database != null && currentPOV != null && currentCameraPOV != Vector3.zero)
        {
            var fov = currentPOV.screen.shaderParams.fovWidth;
            var offset = currentPOV.screen.shaderParams.fovOffset;

            // Calculate the edges of the FOV.
            var sight1 = new Ray(currentCameraPOV, Quaternion.Euler(0, -fov / 2f + offset, 0) * Vector3.forward);
            // The FOV is centred on world forward and shifted by the offset. For example, a width
            // of 60 and offset of 10 give edges at -20 and +40 degrees of yaw.
            var sight2 = new Ray(currentCameraPOV, Quaternion.Euler(0, +fov / 2f + offset, 0) * Vector3.forward);
            // The slider plane faces this object's forward axis and passes through its position,
            // so occluders land on the line they were reparented onto.
            var sliderPlane = new Plane(transform.forward, transform.position);

            System.Action<Ray, Occluder> sightRay = (edgeRay, occluder) =>
            {
                float raycastDistance;
                // A ray parallel to the plane or pointing away from it misses; the occluder then
                // keeps its old position, but the texture offset is still recalculated.
                if (sliderPlane.Raycast(edgeRay, out raycastDistance))
                {
                    //Find the point that the sight cast hit the slider plane, 
                    //set the occluder transform position to that point
                    var edgePoint = edgeRay.GetPoint(raycastDistance);
                    // Only X and Z follow the sight ray; the glass keeps its height.
                    edgePoint.y = occluder.occluderTransform.position.y;
                    occluder.occluderTransform.position = edgePoint;
                }

                //Grab the current distance between the occluder visible transform and the end pin, find the reatio of that
                //distance compared to the distance between the occluder visible transform and the end pin when the scene started
                //Pass that ratio to the shader. 
                var newDistance = Vector3.Distance(occluder.occluderTransform.position, EndPinOf(occluder).position);
                // For example, a base distance of 4 and a current distance of 2 give 0.5, so the
                // texture offset becomes (-0.5, 0).
                var sliderMovementEffect = newDistance / occluder.baseDistance;

                // Renderer.materials returns instanced copies, so the offset affects only this
                // renderer.
                var mat = occluder.occluderRenderer.materials[occluder.glassMaterialIndex];
                mat.mainTextureOffset = new Vector2(-sliderMovementEffect, 0);
            };

            // The left occluder follows the negative-angle edge and the right occluder follows the
            // positive-angle edge.
            sightRay(sight1, this.lOccluder);
            sightRay(sight2, this.rOccluder);
        }
    }

    /// <summary>
    /// The end pin of the occluder, or this object when no end pin is assigned.
    /// </summary>
    private Transform EndPinOf(Occluder occluder)
    {
        return occluder.occluderEndPin != null ? occluder.occluderEndPin : this.transform;
    }

    private void SetOccluderHierarchy()
    {
        foreach (Occluder occluder in this.occluders)
        {
            //If these aren't children of the POVOccluder object they will just follow the slider direction, but they will
            //move out of line. This moves the visible transform and pin out of the camera range and parents them to this
            //object so that they will move in the correct single axis.
            if (occluder.occluderEndPin != null)
            {
                occluder.occluderEndPin.parent = this.transform;
                var pos = occluder.occluderEndPin.localPosition;
                // Y and Z are zeroed so the pin and the glass can only travel along this object's
                // local X axis.
                occluder.occluderEndPin.localPosition = new Vector3(pos.x, 0, 0);
                occluder.occluderTransform.parent = this.transform;

                pos = occluder.occluderTransform.localPosition;
                occluder.occluderTransform.localPosition = new Vector3(pos.x, 0, 0);
            }
        }
    }

    private void OnDrawGizmos()
    {
        // This also runs in the editor, so assigned occluders are reparented and flattened as soon
        // as gizmos are drawn.
        this.SetOccluderHierarchy();

        System.Action<Vector3> drawDiamond = (position) =>
        {
            Gizmos.DrawLine(position + Vector3.up, position - Vector3.up);
            Gizmos.DrawLine(position + Vector3.right, position - Vector3.right);
            Gizmos.DrawLine(position + Vector3.forward, position - Vector3.forward);
        };

        foreach (var occluder in occluders)
        {
            Gizmos.color = Color.blue;
            if (occluder.occluderEndPin != null)
            {
                drawDiamond(occluder.occluderEndPin.position);
            }
            Gizmos.color = Color.yellow;
            if (occluder.occluderTransform != null)
            {
                drawDiamond(occluder.occluderTransform.position);
            }
        }

        Gizmos.color = Color.red;
        Vector3 start = transform.TransformPoint(Vector3.right * 10);
        Vector3 end = transform.TransformPoint(Vector3.left * 10);
        Gizmos.DrawLine(start, end);

        start = transform.position;
        // These are fixed 60-degree guide lines that do not read the database FOV.
        end = transform.position + Quaternion.Euler(0, -30, 0) * Vector3.forward;

        Gizmos.DrawLine(start, end);

        start = transform.position;
        end = transform.position + Quaternion.Euler(0, 30, 0) * Vector3.forward;

        Gizmos.DrawLine(start, end);

        Gizmos.color = Color.white;
    }
}
