using UnityEngine;

/// <summary>
/// Free look with the mouse: while enabled, the mouse's X axis turns the object about the up axis
/// and its Y axis tilts it, within the vertical limits.
/// </summary>
public class MouseLook : MonoBehaviour
{
    [SerializeField] float sensitivityX = 15f;
    [SerializeField] float sensitivityY = 15f;
    [SerializeField] float minimumY = -60f;
    [SerializeField] float maximumY = 60f;

    float rotationX;
    float rotationY;

    void Start()
    {
        rotationX = transform.localEulerAngles.y;
    }

    void Update()
    {
        rotationX += Input.GetAxis("Mouse X") * sensitivityX;
        rotationY = Mathf.Clamp(rotationY + Input.GetAxis("Mouse Y") * sensitivityY, minimumY, maximumY);
        transform.localEulerAngles = new Vector3(-rotationY, rotationX, 0f);
    }
}
