/*
 * Spins the object every frame around a local axis at speed degrees per second. Start maps the
 * inspector enum to an axis. SetAxis and SetSpeed change the axis and speed at runtime from
 * strings. SetRotationAxis only changes the enum, so it takes effect only if called before Start.
 */
using UnityEngine;

public class AnimationRotate : MonoBehaviour
{
    [SerializeField] private float     speed;
    [SerializeField] private direction rotationAxis;
    private                  Vector3   rotAxis;

    public void SetRotationAxis(direction axis)
    {
        rotationAxis = axis;
    }

    private void Start()
    {
        // Enum X maps to Vector3.up and Y to Vector3.right.
        if (rotationAxis == direction.X)
        {
            rotAxis = Vector3.up;
        }

        if (rotationAxis == direction.Y)
        {
            rotAxis = Vector3.right;
        }

        if (rotationAxis == direction.Z)
        {
            rotAxis = Vector3.forward;
        }
    }

    private void Update()
    {
        // Rotate uses local space by default. A speed of 90 turns 90 degrees per second at any
        // frame rate.
        transform.Rotate(rotAxis * Time.deltaTime * speed);
    }

    public void SetSpeed(string thisSpeed)
    {
        // float.Parse uses the invariant culture and throws on non-numeric text.
        speed = float.Parse(thisSpeed, System.Globalization.CultureInfo.InvariantCulture);
    }

    public void SetAxis(string dir)
    {
        // Matching is case-sensitive, and any other string leaves the axis unchanged.
        if (dir == "x")
        {
            rotAxis = Vector3.up;
        }

        if (dir == "y")
        {
            rotAxis = Vector3.right;
        }

        if (dir == "z")
        {
            rotAxis = Vector3.forward;
        }
    }

    public enum direction
    {
        X,
        Y,
        Z
    };
}
