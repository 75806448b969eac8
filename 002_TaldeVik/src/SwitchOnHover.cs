/*
 * Forwards hover start and hover end from the HoverDetector on this object to Activate and
 * Deactivate on every ISwitchable component of the same object.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(HoverDetector))]
public class SwitchOnHover : MonoBehaviour
{
    private HoverDetector hoverDetector;

    private void Start()
    {
        hoverDetector = GetComponent<HoverDetector>();
        hoverDetector.onHoverStart += HoverDetector_onHoverStart;
        hoverDetector.onHoverEnd += HoverDetector_onHoverEnd;
    }



    private void HoverDetector_onHoverEnd()
    {
        foreach (TaldeVik.ISwitchable component in GetComponents<TaldeVik.ISwitchable>())
        {
            component.Deactivate();
        }
    }

    private void HoverDetector_onHoverStart()
    {
        foreach (TaldeVik.ISwitchable component in GetComponents<TaldeVik.ISwitchable>())
        {
            component.Activate();
        }
    }

    /// <summary>
    /// Unsubscribes so the detector keeps no handlers to a destroyed component. The null check
    /// covers destruction before Start assigned the detector.
    /// </summary>
    private void OnDestroy()
    {
        if(hoverDetector != null)
        {
            hoverDetector.onHoverStart -= HoverDetector_onHoverStart;
            hoverDetector.onHoverEnd -= HoverDetector_onHoverEnd;
        }
    }
}
