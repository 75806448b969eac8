/*
 * Moves an avatar's pupils toward a direction reported by RandomEyes look-status events and swaps
 * to closed-eye objects while blinking. The handler turns each look position into a goal on a unit
 * grid and a blink flag. Start records each pupil's rest position. Update then eases each pupil
 * from that rest point toward the goal scaled by eyeLookRange, and it stops moving pupils while
 * blinking.
 */
using UnityEngine;
using CrazyMinnow.SALSA;

public class LivatarEyesController : MonoBehaviour //When creating a livatar prefab, make sure you have a compatible eyes script on it.
{
    [SerializeField]
    private Vector2 eyeLookRange = new Vector2(0.05f, 0.05f);
    [SerializeField]
    private GameObject eyesRoot;
    [SerializeField]
    private GameObject blinkingEyesRoot;
    [SerializeField]
    private Pupil[] pupils;

    /// <summary>
    /// Components are -1, 0 or 1, and diagonals are not normalised, so Up_Left gives (-1, 1).
    /// </summary>
    private Vector2 currentPupilGoal = new Vector2();
    private bool isBlinking = false;

    [System.Serializable]
    class Pupil
    {
        public Transform pupilTransform;
        [HideInInspector]
        public Vector2 centerPosition;
    }

    private void RandomEyes_OnLookStatusChanged(RandomEyesLookStatus status)
    {
        //Converting the directional codes to vector coordinates.
        Vector2 vec = new Vector2();
        // Forward, Blink and any unlisted position leave the vector at zero, which centres the
        // pupils.
        switch (status.lookPosition)
        {
            case RandomEyesLook.Position.Down:
                vec += (Vector2)Vector3.down;
                break;
            case RandomEyesLook.Position.Down_Left:
                vec += (Vector2)Vector3.down;
                vec += (Vector2)Vector3.left;
                break;
            case RandomEyesLook.Position.Down_Right:
                vec += (Vector2)Vector3.down;
                vec += (Vector2)Vector3.right;
                break;
            case RandomEyesLook.Position.Forward:
                break;
            case RandomEyesLook.Position.Left:
                vec += (Vector2)Vector3.left;
                break;
            case RandomEyesLook.Position.Right:
                vec += (Vector2)Vector3.right;
                break;
            case RandomEyesLook.Position.Up:
                vec += (Vector2)Vector3.up;
                break;
            case RandomEyesLook.Position.Up_Left:
                vec += (Vector2)Vector3.up;
                vec += (Vector2)Vector3.left;
                break;
            case RandomEyesLook.Position.Up_Right:
                vec += (Vector2)Vector3.up;
                vec += (Vector2)Vector3.right;
                break;
        }
        currentPupilGoal = vec;

        bool prevBlinking = isBlinking;
        isBlinking = status.lookPosition == RandomEyesLook.Position.Blink;
        // The roots are swapped only when the blink state changes, and they are kept mutually
        // exclusive.
        if (prevBlinking != isBlinking)
        {
            eyesRoot.SetActive(!isBlinking);
            blinkingEyesRoot.SetActive(isBlinking);
        }
    }

    void Start()
    {
        //Save the centerpoint of the pupils so we have a starting point to move them from.
        foreach (Pupil pupil in pupils)
        {
            pupil.centerPosition = pupil.pupilTransform.localPosition;
        }
    }

    void Update()
    {
        //Moving the pupils.
        if (!isBlinking)
        {
            foreach (Pupil pupil in pupils)
            {
                // Example: goal (1, -1) with range (0.05, 0.05) gives offset (0.05, -0.05) from
                // the stored centre.
                Vector2 moveOffset = new Vector2(currentPupilGoal.x * eyeLookRange.x, currentPupilGoal.y * eyeLookRange.y);
                Vector3 endPos = pupil.centerPosition + moveOffset;
                // A factor of 10 × deltaTime at 60 fps covers about a sixth of the remaining
                // distance per frame, so pupils ease rather than jump.
                pupil.pupilTransform.localPosition = Vector3.Lerp(pupil.pupilTransform.localPosition, endPos, 10f * Time.deltaTime);
            }
        }
    }

    /// <summary>
    /// Editor-only gizmo that draws a horizontal and a vertical line spanning the look range
    /// through each pupil's current position.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        foreach (Pupil pupil in pupils)
        {
            // The first pass draws the x range and the second pass the y range, each converted to
            // world space through the pupil's parent.
            for (int i = 0; i < 2; i++)
            {
                Vector3 offset = i % 2 == 0 ? new Vector3(eyeLookRange.x, 0f, 0f) : new Vector3(0f, eyeLookRange.y, 0f);
                Vector3 upperPoint = pupil.pupilTransform.localPosition + offset;
                Vector3 lowerPoint = pupil.pupilTransform.localPosition - offset;
                upperPoint = pupil.pupilTransform.parent.TransformPoint(upperPoint);
                lowerPoint = pupil.pupilTransform.parent.TransformPoint(lowerPoint);
                Gizmos.DrawLine(upperPoint, lowerPoint);
            }
        }
    }
}
