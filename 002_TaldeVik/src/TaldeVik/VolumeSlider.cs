/*
 * Lets the user pick a volume on a slider and publishes it on Seek. In magic-window mode, a press
 * maps the screen point onto the slider; otherwise the click reads the VR pointer's ray hit and
 * moves the marker there. Either way, the click truncates the value to one decimal, snaps it to 0
 * or 1 near the ends, redraws through SetSliderValue and publishes it. The isVertical flag picks
 * which axis the slider uses.
 */
using System;
using TaldeVik.Services.VrInput;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace TaldeVik
{
    public class VolumeSlider : MonoBehaviour, IPointerDownHandler, IPointerClickHandler
    {
        [SerializeField] Image currentFill;
        [SerializeField] GameObject volumeMarker;
        [SerializeField] float maxVolume;
        [SerializeField] bool isVertical;

        [Inject] private readonly IVrHeadset headset;
        [Inject] private readonly IVrDevicePointer pointer;

        /// <summary>
        /// Volume under the pointer in the 0..maxVolume scale; the click uses it and then
        /// overwrites it with the snapped value.
        /// </summary>
        private float volumeHovered;
        private RectTransform rectTransform;
        public IObservable<float> Seek => seekSubject;

        private readonly Subject<float> seekSubject = new Subject<float>();

        /// <summary>
        /// Divides value by maxValue to get the fraction along the axis, assuming a centred pivot.
        /// With an axis length of 200, a value of 0.25 out of 1 puts the marker at -50 and fills a
        /// quarter of the bar.
        /// </summary>
        public void SetSliderValue(float value, float maxValue = 1f)
        {
            var axisWidth = isVertical ? rectTransform.rect.height : rectTransform.rect.width;
            value /= maxValue;

            var position = isVertical ? new Vector3(0, axisWidth * value - axisWidth / 2f, 0) : new Vector3(axisWidth * value - axisWidth / 2f, 0, 0);
            volumeMarker.transform.localPosition = position;

            currentFill.fillAmount = value;
        }

        private void OnEnable()
        {
            rectTransform = GetComponent<RectTransform>();
            currentFill.fillMethod = isVertical ? Image.FillMethod.Vertical : Image.FillMethod.Horizontal;
            // OriginHorizontal.Left is 0, which also means Bottom for vertical fills, so both
            // orientations fill from their low end.
            currentFill.fillOrigin = (int) Image.OriginHorizontal.Left;
        }


        public void OnPointerClick(PointerEventData eventData)
        {
            // Outside magic-window mode, the VR pointer's current hit supplies the value at click
            // time.
            if (!headset.IsMagicWindow)
            {
                UpdateHover();
            }

            // Truncates toward zero to one decimal, so 0.37 becomes 0.3 and 0.95 becomes 0.9,
            // which then snaps to 1.0. The snap limits 0.1 and 0.9 are absolute and not scaled by
            // maxVolume.
            volumeHovered = FirstSigDigit(volumeHovered);
            if (volumeHovered <= 0.1f)
            {
                volumeHovered = 0.0f;
            }
            else if (volumeHovered >= 0.9f)
            {
                volumeHovered = 1.0f;
            }

            SetSliderValue(volumeHovered, maxVolume);
            seekSubject.OnNext(volumeHovered);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (headset.IsMagicWindow)
            {
                if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out var localPoint))
                {
                    return;
                }

                var axisPos = isVertical ? localPoint.y : localPoint.x;
                var axisWidth = isVertical ? rectTransform.rect.height : rectTransform.rect.width;

                var percent = (axisPos + axisWidth / 2) / axisWidth;
                volumeHovered = maxVolume * percent;
            }
        }
        /// <summary>
        /// Does nothing when the pointer hits nothing, which leaves the last hovered value in
        /// place. Otherwise it moves the marker along the active axis to the ray hit.
        /// </summary>
        private void UpdateHover()
        {
            if (pointer.CurrentPointee == null)
            {
                return;
            }

            var pos = transform.InverseTransformPoint(pointer.RayHitWorldPosition);

            var position = volumeMarker.transform.localPosition;
            if (isVertical)
            {
                position.y = pos.y;
            }
            else
            {
                position.x = pos.x;
            }

            volumeMarker.transform.localPosition = position;

            UpdateSeek();
        }


        /// <summary>
        /// Maps the marker position back to a volume: -length/2 gives 0 and +length/2 gives
        /// maxVolume, and the result is not clamped.
        /// </summary>
        private void UpdateSeek()
        {
            var axisPos = isVertical ? volumeMarker.transform.localPosition.y : volumeMarker.transform.localPosition.x;
            var axisWidth = isVertical ? rectTransform.rect.height : rectTransform.rect.width;

            var percent = (axisPos + axisWidth / 2f) / axisWidth;
            volumeHovered = maxVolume * percent;
        }


        private float FirstSigDigit(float num)
        {
            // The int cast truncates toward zero, so -0.05 gives 0 and 0.99 gives 0.9.
            return (int) (num * 10) / 10f;
        }
    }
}
