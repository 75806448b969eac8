/*
 * Draws one shot icon on a field panel. SetValue stores the parameters and raises a flag, and the
 * next Update applies them once. Applying them reparents the icon under parentRect and shows only
 * the IconDisplay whose type matches. It then maps the from and to field positions onto the
 * parent's corners and lays an arm and an arrowhead between them, with the centre icon at one end.
 * The button callback set there brings the icon to the front and, on the first press, builds a
 * Text child under textPin.
 */
using System;
using TaldeVik;
using UnityEngine;
using UnityEngine.UI;

public class LiveStatsShotIcon : MonoBehaviour
{
    /// <summary>
    /// Field x values at or below 65 map to the left edge; with the 100/35 scale, x from 65 to 100
    /// spans the whole width.
    /// </summary>
    const float MINIMUM_RANGE = 65.0f;

    public enum IconType
    {
        goal,
        blocked,
        offTarget
    }

    [Serializable]
    public class IconDisplay
    {
        public Image centerIcon;
        public Transform arrowHead;
        public Image arm;
        public IconType iconType;
    }

    public class IconParams
    {
        public RectTransform parentRect;

        /// <summary>
        /// Both locations use y on a 0 to 100 scale, where 0 is the top edge of parentRect and 100
        /// the bottom.
        /// </summary>
        public Vector2 fromLocation;
        public Vector2 toLocation;
        public string text;
        public IconType iconType;
        public bool centerIconAtToLocation;
    }

    [SerializeField]
    private IconDisplay[] iconDisplays;

    [SerializeField]
    private Transform centerIconRootTransform;

    [SerializeField]
    private Transform textPin;

    [SerializeField]
    public VRButton vrButton;

    [SerializeField]
    private Font font;

    [SerializeField]
    private int fontSize;

    IconParams iconParams;
    /// <summary>
    /// Defers the work to Update, so several SetValue calls in one frame apply only the last
    /// parameters.
    /// </summary>
    bool iconParamsChanged;
    /// <summary>
    /// Created on the first press and never rebuilt, so its text is the iconParams.text read at
    /// that press.
    /// </summary>
    Text iconText;
    
    public void SetValue(IconParams iconParams)
    {
        this.iconParams = iconParams;
        iconParamsChanged = true;
    }

    void Update()
    {
        if (iconParamsChanged)
        {
            iconParamsChanged = false;

            // Init is called again on every change; the closure reads the iconParams field when
            // pressed, not when it is created.
            vrButton.Init(() =>
            {
                transform.SetAsLastSibling();

                if (iconText == null)
                {
                    GameObject textGO = new GameObject("PlayerTextBox");

                    RectTransform textRect = textGO.AddComponent<RectTransform>();
                    textRect.parent = textPin;
                    // Anchors from 0 to 1 with zero offsets make the text fill textPin's rect.
                    textRect.anchorMin = Vector2.zero;
                    textRect.anchorMax = Vector2.one;
                    textRect.offsetMin = Vector2.zero;
                    textRect.offsetMax = Vector2.zero;
                    textRect.localScale = Vector3.one;
                    textRect.localRotation = Quaternion.identity;
                    textRect.localPosition = Vector3.zero;

                    textGO.AddComponent<CanvasRenderer>();
                    iconText = textGO.AddComponent<Text>();
                    iconText.font = font;
                    iconText.fontSize = fontSize;
                    iconText.text = iconParams.text;
                }
            });

            // SetParent keeps the world position by default; the local rotation is then reset so
            // the icon lies flat in the new parent.
            transform.SetParent(iconParams.parentRect);
            transform.localRotation = Quaternion.identity;

            foreach (IconDisplay iconDisplay in iconDisplays)
            {
                // If no display matches the type, all parts of every display are hidden and
                // nothing is positioned.
                bool isActive = iconDisplay.iconType == iconParams.iconType;

                iconDisplay.centerIcon.gameObject.SetActive(isActive);
                iconDisplay.arrowHead.gameObject.SetActive(isActive);
                iconDisplay.arm.gameObject.SetActive(isActive);

                if (isActive)
                {
                    Func<Vector2, Vector3> getLocationOnIconParent = (fieldPosition) =>
                    {
                        float fieldConvert = 100.0f / 35.0f;
                        // Worked example: x 82.5 becomes (82.5 - 65) × 100/35 = 50, which is
                        // mid-width; x 60 gives a negative value clamped to 0, and x 110 gives
                        // about 128.6, clamped to 100.
                        fieldPosition.x = Mathf.Clamp(fieldPosition.x * fieldConvert - MINIMUM_RANGE * fieldConvert, 0.0f, 100.0f);

                        Vector3[] corners = new Vector3[4];
                        // GetWorldCorners returns bottom-left, top-left, top-right, bottom-right,
                        // so corners 0 to 3 form the bottom edge and 1 to 2 the top edge.
                        iconParams.parentRect.GetWorldCorners(corners);

                        Vector3 bottomLerp = Vector3.Lerp(corners[0], corners[3], fieldPosition.x / 100.0f);
                        Vector3 topLerp = Vector3.Lerp(corners[1], corners[2], fieldPosition.x / 100.0f);

                        // Vector3.Lerp clamps its factor, so a y outside 0 to 100 sticks to the
                        // top or bottom edge.
                        return Vector3.Lerp(topLerp, bottomLerp, fieldPosition.y / 100.0f);
                    };

                    Vector3 fromLocation = getLocationOnIconParent(iconParams.fromLocation);
                    Vector3 toLocation = getLocationOnIconParent(iconParams.toLocation);

                    centerIconRootTransform.position = iconParams.centerIconAtToLocation ? toLocation : fromLocation;
                    iconDisplay.arrowHead.position = toLocation;
                    // Faces along the shot with the panel's back as up, combined with a fixed
                    // LookRotation(Vector3.down) offset; the arm then copies this rotation, so
                    // both share one orientation.
                    iconDisplay.arrowHead.rotation = 
                        Quaternion.LookRotation(toLocation - fromLocation, -iconParams.parentRect.forward) *
                        Quaternion.LookRotation(Vector3.down);

                    iconDisplay.arm.transform.rotation = iconDisplay.arrowHead.transform.rotation;
                    iconDisplay.arm.transform.position = Vector3.Lerp(fromLocation, toLocation, 0.5f);
                    // The arm sits midway between the ends, and its height is set to their
                    // world-space distance with a fixed width of 0.02; for example, ends 1 unit
                    // apart give a 0.02 by 1 size.
                    iconDisplay.arm.rectTransform.sizeDelta = new Vector2(0.02f, Vector3.Distance(fromLocation, toLocation));
                }
            }
        }
    }
}
