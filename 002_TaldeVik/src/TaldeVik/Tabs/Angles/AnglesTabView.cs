/*
 * Builds the angles map from an AnglesSet: one pin per table position chosen by pin type, one
 * label per area, and the team logos and background. When the set is flagged disabled, it builds
 * an empty map with a disabled message instead. Pins and labels are kept in dictionaries keyed by
 * id and are destroyed and rebuilt on every Initialize. SetActivePin uses the pin dictionary to
 * mark one pin active and recompute the opacity of every pin.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using DG.Tweening;

using TaldeVik.Core;
using LorraRex;

namespace TaldeVik.Tabs.Angles 
{
    /// <summary>
    /// Holds the icon and torch-light alphas for the pins, plus the alpha of the auto pin;
    /// SetOpacity picks one instance depending on whether the active pin is the auto pin.
    /// </summary>
    class OpacitySettings
    {
        public float iconOpacity;
        public float torchLightOpacity;
        public float autoOpacity;
    }

    public class AnglesTabView : MonoBehaviour
    {
        #region Fields & Properties
        [SerializeField] AnglesTabPOV povPinPrefab;
        [SerializeField] AnglesTabPOV autoModePinPrefab;
        [SerializeField] AnglesTabPOV onlineModePinPrefab;
        [SerializeField] RectTransform povHolder;
        [SerializeField] URLImage leftLogo, rightLogo, leftSmallLogo, rightSmallLogo, background;

        [SerializeField] GameObject DisableText;

        [SerializeField] AnglesTabText anglesTabTextPrefab;
        [SerializeField] RectTransform anglesTextsHolder;

        [SerializeField] RectTransform disabledTextField;

        /// <summary>
        /// Null until the first ClearPins, which SetActivePin treats as no pins built yet.
        /// </summary>
        Dictionary<string, AnglesTabPOV> povPinList;
        Dictionary<string, AnglesTabText> povTextList;

        public Action<string> OnPovButtonClicked;
        /// <summary>
        /// "-1" marks no active pin; ClearPins restores it.
        /// </summary>
        private string currentActiveId = "-1";
        /// <summary>
        /// Empty until an AUTO pin is built; later rebuilds do not clear it.
        /// </summary>
        private string autoPOVID = string.Empty;
        private float normalPOVInactiveOpacity = 1f;
        private float autoPOVInactiveOpacity = 1f;

        private readonly OpacitySettings AutoPOVOpacity = new OpacitySettings()
        {
            iconOpacity = 1f,
            torchLightOpacity = 0.25f,
            autoOpacity = 1f
        };            
        private readonly OpacitySettings RegularPOVOpacity = new OpacitySettings()
        {
            iconOpacity = 1f,
            torchLightOpacity = 0.25f,
            autoOpacity = 1f
        };

        #endregion


        #region Initialize
        public void Initialize(AnglesSet data)
        {
            // Disabled sets clear the map. Only a set that failed to load or parse (version -1)
            // falls back to the local translated message and skips the logos.
            if (!data.setDisabledText) {
                DisableText.SetActive(false);
                SetupPins(data.povTablePositions);
                SetUpTexts(data.povAngleAreaNames);
                SetLogos(data);
            } else {
                ClearPins();
                ClearTexts();
                DisableText.SetActive(true);

                if (data.version != AnglesRepository.ERROR_WHILE_PARSING) {
                    SetDisabledTextParsed(data.disabledText);
                    SetLogos(data);
                } else {
                    SetDisabledTextLocally();
                }
            }
        }     
  
        public void SetDisabledTextLocally()
        {
            disabledTextField.GetComponent<TMPro.TextMeshProUGUI>().text = LocManager.LocalizeString("GDV5Q8HPHF");
        }

        public void SetDisabledTextParsed(string disabledText)
        {
            disabledTextField.GetComponent<TMPro.TextMeshProUGUI>().text = disabledText;
        }

        public void SetUpTexts(AreaProperties[] areaProperties)
        {
            ClearTexts();
            for (int i = 0; i < areaProperties.Length; i++) {
                AnglesTabText current = Instantiate<GameObject>(anglesTabTextPrefab.gameObject).GetComponent<AnglesTabText>();
                current.Initialize(anglesTextsHolder, areaProperties[i]);
                // Dictionary.Add throws on a duplicate id, so area ids must be unique.
                povTextList.Add(areaProperties[i].id, current);
            }
        }
        
        public void SetupPins(PovTablePositions[] povPositions)
        {
            ClearPins();
            for (int i = 0; i < povPositions.Length; i++) {
                AnglesTabPOV current = null;
                // Each entry's type must be one of the three handled here, because current stays
                // null otherwise.
                if (povPositions[i].povPinType == AnglePOVPinType.AUTO) {
                    current = Instantiate<GameObject>(autoModePinPrefab.gameObject).GetComponent<AnglesTabPOV>();
                    autoPOVID = povPositions[i].id;
                } else if (povPositions[i].povPinType == AnglePOVPinType.REGULAR)
                    current = Instantiate<GameObject>(povPinPrefab.gameObject).GetComponent<AnglesTabPOV>();
                else if (povPositions[i].povPinType == AnglePOVPinType.ONLINE)
                    current = Instantiate<GameObject>(onlineModePinPrefab.gameObject).GetComponent<AnglesTabPOV>();

                // The pin receives OnPovButtonClicked's value at this moment, so handlers added
                // afterwards are not called by this pin.
                current.Initialize(povHolder, povPositions[i], OnPovButtonClicked);
                povPinList.Add(povPositions[i].id, current);
            }
        }

        public void SetLogos(AnglesSet data)
        {
            rightLogo.SetImage(data.teamRightImage);
            leftLogo.SetImage(data.teamLeftImage);
            rightSmallLogo.SetImage(data.teamRightSmallImage);
            leftSmallLogo.SetImage(data.teamLeftSmallImage);
            background.SetImage(data.backgroundImage);
        }

        public void SetActivePin(string id, bool force = false)
        {
            if (povPinList == null)
                return;

            // Without force, repeating the current id is skipped. Unknown ids are ignored, which
            // covers ids that arrive before the data has loaded.
            if (currentActiveId == id && !force) {
                return;
            }

            if (!povPinList.ContainsKey(id)) {
                return;
            }

            // Deactivates the previous pin only if one was recorded; ClearPins resets the record
            // so that a destroyed pin is never touched.
            if (currentActiveId != "-1") {
                povPinList[currentActiveId].SetState(false);
            }
            povPinList[id].SetState(true);
            currentActiveId = id;
            SetOpacity(currentActiveId);
        }

        private void SetOpacity(string id)
        {
            float inOpacityOther,
                  inOpacityTorch,
                  inOpacityAuto;

            // The settings are picked by whether the newly active pin is the auto pin; with the
            // values above, both choices give icon 1 and torch 0.25.
            if(id == autoPOVID) {
                inOpacityOther = AutoPOVOpacity.iconOpacity;
                inOpacityTorch = AutoPOVOpacity.torchLightOpacity;
                inOpacityAuto  = AutoPOVOpacity.autoOpacity;                
            } else {
                inOpacityOther = RegularPOVOpacity.iconOpacity;
                inOpacityTorch = RegularPOVOpacity.torchLightOpacity;
                inOpacityAuto  = RegularPOVOpacity.autoOpacity;
            }

            foreach (var item in povPinList) {
                var _pov = item.Value;
                // The active pin takes AutoPOVOpacity's icon and torch values. For example,
                // activating a regular pin gives it (1, 0.25), the other pins (1, 0.25), and then
                // the auto pin (1, 1).
                if (_pov.ID == id) {
                    _pov.SetOpacity(AutoPOVOpacity.iconOpacity, AutoPOVOpacity.torchLightOpacity);
                } else {
                    _pov.SetOpacity(inOpacityOther, inOpacityTorch);
                }
            }
            // Runs last, so the auto pin's torch light stays fully opaque and overrides whatever
            // the loop set, even when the auto pin is the active one.
            if(povPinList.ContainsKey(autoPOVID))
                povPinList[autoPOVID].SetOpacity(inOpacityAuto, 1f);
        }

        private void ClearPins()
        {
            if (povPinList != null)
            {
                // Unity destroys these objects at the end of the frame, but clearing the
                // dictionary now means lookups stop finding them immediately.
                foreach (var item in povPinList)
                    Destroy(item.Value.gameObject);

                povPinList.Clear();
                currentActiveId = "-1";
            }
            else
                povPinList = new Dictionary<string, AnglesTabPOV>();
        }
        private void ClearTexts()
        {
            if (povTextList != null)
            {
                foreach (var item in povTextList)
                    Destroy(item.Value.gameObject);

                povTextList.Clear();
            }
            else
                povTextList = new Dictionary<string, AnglesTabText>();
        }
        #endregion

        #region Button Clicks
        void PovClicked(string id)
        {
            if (OnPovButtonClicked != null)
                OnPovButtonClicked(id);
        }
        #endregion 
    }
}
