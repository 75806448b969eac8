/*
 * Tints a UI Image from pointer events. Entering shows the highlight color, pressing shows the
 * pressed color, and exiting or releasing restores the normal color.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ColorTintEffect : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField]
    private Image targetGraphic;
    [SerializeField]
    private Color normalColor;
    [SerializeField]
    private Color highlightColor;
    [SerializeField]
    private Color pressedColor;

    public void OnPointerEnter(PointerEventData eventData)
    {
        targetGraphic.color = highlightColor;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        targetGraphic.color = normalColor;
    }

    /// <summary>
    /// Sets the same highlight color as OnPointerEnter.
    /// </summary>
    public void OnPointerHover(PointerEventData eventData)
    {
        targetGraphic.color = highlightColor;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        targetGraphic.color = pressedColor;
    }

    /// <summary>
    /// Releasing returns to the normal color, not the highlight color, even while the pointer is
    /// still over the image.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        targetGraphic.color = normalColor;
    }
}
