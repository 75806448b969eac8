/*
 * Represents a single angle pin. Initialize parents it under the pin holder, places it by
 * percentage coordinates, rotates its direction light, stores its id and click callback, and loads
 * remote icons for online pins. The view then toggles the pin's active effect and opacities.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

using TaldeVik.Core;

namespace TaldeVik.Tabs.Angles
{
    public class AnglesTabPOV : MonoBehaviour
    {
        [SerializeField] URLImage iconUp, iconDown, iconActive, haloImage;
        [SerializeField] public Button button;
        [SerializeField] GameObject activeEffect;
        [SerializeField] RectTransform directionLight;
        [SerializeField] CanvasGroup iconAlphaControl;

        CanvasGroup torchLightAlphaControl;

        public string ID { get { return id; } }

        private string id;

        Action<string> OnClick;

        private void Awake()
        {
            // OnClick is assigned in Initialize, so clicks only reach a handler after Initialize
            // has run.
            button.onClick.AddListener(()=> {
                OnClick(id);
            });
        }
        
        public void Initialize(RectTransform holder, PovTablePositions pos, Action<string> callback)
        {
            var rt = GetComponent<RectTransform>();

            // Cached here because SetOpacity needs it, so SetOpacity must follow Initialize.
            torchLightAlphaControl = directionLight.GetComponent<CanvasGroup>();

            rt.SetParent(holder);
            rt.localPosition = Vector3.zero;
            rt.localScale = Vector3.one;
            rt.localRotation = Quaternion.identity;

            this.name = "Angle_" + pos.id;
            // Coordinates are percentages of the holder: positionX 25 on an 800-wide holder gives
            // an anchored x of 200.
            rt.anchoredPosition = new Vector2(pos.positionX/100f * holder.rect.width, pos.positionY/100f * holder.rect.height);
            id = pos.id;
            OnClick = callback;
            SetState(false);
            // Rotate is relative, and it yields the configured angle only because each pin is a
            // fresh instance.
            directionLight.Rotate(new Vector3(0, 0, pos.rotationDirection));
            // Only online pins replace their images; other pin types keep the images from their
            // prefab.
            if (pos.povPinType == AnglePOVPinType.ONLINE)
                SetIcons(pos);
        }

        static int inactiveAnimKey = Animator.StringToHash("Inactive");
        static int activeAnimKey = Animator.StringToHash("Active");

        public void SetState(bool active)
        {
            activeEffect.SetActive(active);
        }

        public void SetOpacity(float iconOpacity, float torchLightOpacity)
        {
            iconAlphaControl.alpha = iconOpacity;
            torchLightAlphaControl.alpha = torchLightOpacity;
        }

        public void SetIcons(PovTablePositions pos)
        {
            // A null or empty URL leaves that image as it was.
            if (!String.IsNullOrEmpty(pos.iconUpURL))
                iconUp.SetImage(pos.iconUpURL);

            if (!String.IsNullOrEmpty(pos.iconDownURL))
                iconDown.SetImage(pos.iconDownURL);

            if (!String.IsNullOrEmpty(pos.iconActiveURL))
                iconActive.SetImage(pos.iconActiveURL);
            
            if (!String.IsNullOrEmpty(pos.haloImageURL))
                haloImage.SetImage(pos.haloImageURL);
        }
    }
}
