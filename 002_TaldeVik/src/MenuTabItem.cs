/*
 * A menu entry with a label, a background image and a circle button that shows while the pointer
 * is over it. Init fills the label, background and type, and leaves the entry deselected.
 * SetAction wires both buttons to the same action, and SetActive switches between the selected and
 * deselected looks. NavigationMenuTab reads the type back through GetType to match videos.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TaldeVik;
using TaldeVik.Core;
using TMPro;
using UnityEngine.EventSystems;

public class MenuTabItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler

{
    [SerializeField]
    private Button button;
    [SerializeField]
    private URLImage buttonBackgroundUrlImage;
    [SerializeField]
    [Space]
    private GameObject upShadow;
    [SerializeField]
    private GameObject downShadow;
    [SerializeField]
    private TextMeshProUGUI buttonName;

    private string type;

    [SerializeField]
    private Button circleButton;

    public void Init(string buttonNameString, string backgroundUrl, string menuType)
    {
        // A null or empty name leaves the current label unchanged.
        if(!String.IsNullOrEmpty(buttonNameString))
        {
            // Spaces become line breaks, so "Main Window" shows as two lines.
            this.buttonName.SetText(buttonNameString.Replace(' ', '\n'));
        }
        this.buttonBackgroundUrlImage.SetImage(backgroundUrl);
        this.type = menuType;

        this.SetActive(false);
    }

    public void SetAction(Action action)
    {
        // Clearing first means a second SetAction call replaces the action rather than adding to
        // it.
        this.button.onClick.RemoveAllListeners();
        this.button.onClick.AddListener(() =>
        {
            // Only the main button marks itself selected before it runs the action.
            this.SetActive(true);
            action.Invoke();
        });

        this.circleButton.onClick.RemoveAllListeners();
        this.circleButton.onClick.AddListener(() =>
        {
            action.Invoke();
        });
    }

    public void SetActive(bool isActive)
    {
        // A selected item no longer takes clicks or raycasts on its background, and it shows its
        // lower shadow.
        this.button.interactable = !isActive;
        this.circleButton.gameObject.SetActiveSafely(false);
        this.buttonBackgroundUrlImage.RawImage.raycastTarget = !isActive;
        this.downShadow.SetActiveSafely(isActive);
    }

    public void OnPointerEnter(PointerEventData data)
    {
        this.circleButton.gameObject.SetActiveSafely(true);
    }

    public void OnPointerExit(PointerEventData data)
    {
        this.circleButton.gameObject.SetActiveSafely(false);
    }

    /// <summary>
    /// Returns the type given to Init; through a MenuTabItem reference, this hides object.GetType.
    /// </summary>
    public string GetType()
    {
        return this.type;
    }
}
