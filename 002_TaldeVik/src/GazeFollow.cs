/*
 * Keeps this object floating in front of the headset camera. Start places it depth units along the
 * gaze. Each Update swings it around the camera toward the gaze while keeping it
 * verticalBoundaryAngle degrees away from straight up or straight down.
 */
using UnityEngine;
using TaldeVik.Services.VrInput;
using UnityEngine.UI;
using Zenject;

public class GazeFollow : MonoBehaviour
{
    [Inject] private IVrHeadset headset;
    [SerializeField] private bool damping = true;
    [SerializeField] private float dampingFactor = 1;
    [SerializeField] private float verticalBoundaryAngle = 20;
    [SerializeField] private float depth = 200;

    private int FramesBeforeDamping = 3;
    private int frameCount = 0;

    void Start()
    {
        transform.position = headset.Camera.transform.position + headset.Camera.transform.forward * depth;
        transform.rotation = Quaternion.LookRotation(transform.position - headset.Camera.transform.position);
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 cWToA = Vector3.zero;
        Vector3 camPos = Vector3.zero;
        Vector3 camRight = Vector3.zero;
        Vector3 camForward = Vector3.zero;

        camPos = headset.Camera.transform.position;
        camRight = headset.Camera.transform.rotation * Vector3.right;
        camForward = headset.Camera.transform.rotation * Vector3.forward;

        cWToA = transform.position - camPos;

        float upMinAngle = Vector3.Angle(camForward, -Vector3.up);
        float upMaxAngle = Vector3.Angle(camForward, Vector3.up);

        Vector3 axis = Vector3.zero;
        Vector3 to = Vector3.zero;

        // When the gaze is within verticalBoundaryAngle of straight up, the target is up tilted by
        // that angle about the camera's right axis. The next branch reflects that direction below
        // the horizontal for a gaze near straight down, and any other gaze uses camForward
        // directly.
        if ((upMaxAngle < verticalBoundaryAngle && upMinAngle > verticalBoundaryAngle))
        {
            to = Quaternion.AngleAxis(verticalBoundaryAngle, camRight) * Vector3.up;
            axis = Vector3.Cross(cWToA, to);
        } else if ((upMaxAngle > verticalBoundaryAngle && upMinAngle < verticalBoundaryAngle))
        {
            to = Quaternion.AngleAxis(verticalBoundaryAngle, camRight) * Vector3.up;
            to = Vector3.Reflect(to, Vector3.up);
            axis = Vector3.Cross(cWToA, to);
        } else
        {
            axis = Vector3.Cross(cWToA, camForward);
            to = camForward;
        }

        float angleOffset = Vector3.Angle(cWToA, to);

        // While frameCount runs from 0 to 3, the object snaps fully to the target, so the first
        // four frames jump straight there. After that, with dampingFactor 1 at 60 fps, a 30 degree
        // offset moves 0.5 degrees this frame.
        if (frameCount > FramesBeforeDamping && damping)
        {
            angleOffset *= dampingFactor * Time.deltaTime;
        } else
        {
            frameCount++;
        }

        // RotateAround keeps the distance to camPos. The object is then turned so that its forward
        // axis points away from the camera.
        transform.RotateAround(camPos, axis, angleOffset);
        transform.rotation = Quaternion.LookRotation(transform.position - camPos);
    }
}
