/*
 * Draws three spheres around the object in the editor while it is selected: red at radius 3,
 * yellow at 10 and blue at 30. Each sphere is filled or wireframe according to its own toggle, and
 * showGizmos turns all three off.
 */
using UnityEngine;

public class ComfortZonesGizmos : MonoBehaviour
{
    [SerializeField]
    private bool showGizmos = true;
    [SerializeField]
    private bool redSphereIsFilled = true;
    [SerializeField]
    private bool yellowSphereIsFilled = true;
    [SerializeField]
    private bool blueSphereIsFilled = true;

    /// <summary>
    /// These radii are plain private fields, so they can't be edited in the Inspector. Changing a
    /// zone size means changing the code.
    /// </summary>
    private float redDistance = 3.0f;
    private float yellowDistance = 10.0f;
    private float blueDistance = 30.0f;


    /// <summary>
    /// Unity calls this in the editor only when the object is selected. Spheres are drawn smallest
    /// first, so the larger translucent spheres are drawn over the smaller ones.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        
        if (showGizmos)
        {
            Gizmos.color = Color.red;
            if (!redSphereIsFilled)
            {
                Gizmos.DrawWireSphere(transform.position, redDistance);
            }
            else
            {
                Gizmos.DrawSphere(transform.position, redDistance);
            }

            Gizmos.color = Color.yellow;
            if (!yellowSphereIsFilled)
            {
                Gizmos.DrawWireSphere(transform.position, yellowDistance);
            }
            else
            {
                Gizmos.DrawSphere(transform.position, yellowDistance);
            }

            Gizmos.color = Color.blue;
            if (!blueSphereIsFilled)
            {
                Gizmos.DrawWireSphere(transform.position, blueDistance);
            }
            else
            {
                Gizmos.DrawSphere(transform.position, blueDistance);
            }
        }
    }
}
