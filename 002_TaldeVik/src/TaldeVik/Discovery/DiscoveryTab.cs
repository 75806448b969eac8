/*
 * A tab made by its factory from a prefab. It exposes the toggle and animator that the home view
 * drives, and a title that localizes whatever it is given.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Zenject;
using TaldeVik.Discovery;
using LorraRex;

namespace TaldeVik.Discovery
{
    public class DiscoveryTab : MonoBehaviour
    {
        public class Factory : Factory<DiscoveryTab>
        {
            
        }

        public string Title 
        { 
            // Returns the shown, already localized text rather than the key that was set; without
            // a text field it returns an empty string.
            get { return titleField?.text ?? string.Empty; } 
            set 
            { 
                if (titleField != null)
                {
                    titleField.text = LocManager.LocalizeString(value);
                }
            }
        }
        
        [SerializeField]
        private TextMeshProUGUI titleField;

        [SerializeField] 
        public Toggle TabToggle;

        [SerializeField]
        public Animator Animator;
    }
}
