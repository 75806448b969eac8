/*
 * Switches the header button between two modes when the category-list and clip-list signals fire.
 * In category mode the button shows the back sprite and a fixed localized title, and a click fires
 * the clip-list signal. In clip mode it shows the hamburger sprite, a click fires the
 * category-list signal, and the title follows the state's current category. Enabling the object
 * resets it to category mode.
 */
using UnityEngine;
using Zenject;
using UnityEngine.UI;
using UniRx;
using TMPro;
using LorraRex;

namespace TaldeVik.HighlightCenter
{
    public class HighlightCenterHamburger : MonoBehaviour
    {
        [SerializeField]
        private Button hamburgerButton = default;
        [SerializeField]
        private Image hamburgerButtonImage = default;
        [SerializeField]
        private TextMeshProUGUI titleText = default;

        [SerializeField]
        private Sprite hamburgerSprite = default;
        [SerializeField]
        private Sprite backSprite = default;

        [Inject]
        private OpenClipListSignal openClipListSignal = default;
        [Inject]
        private OpenCategoryListSignal openCategoryListSignal = default;
        [Inject]
        private State.HighlightCenterState highlightCenterState = default;

        private System.IDisposable disposable = null;

        [Inject]
        private void Construct()
        {
            // Runs when the clip-list signal fires. The button is rewired so that its next click
            // goes back to the category list.
            System.Action switchToClipList = () =>
            {
                hamburgerButtonImage.sprite = hamburgerSprite;
                // Removing the old listeners first means a click fires only the new signal, not
                // the previous mode's signal as well.
                hamburgerButton.onClick.RemoveAllListeners();
                hamburgerButton.onClick.AsObservable().TakeUntilDestroy(this).Subscribe(__ => openCategoryListSignal.Fire());
                SetClipHeader();

            };

            openCategoryListSignal.AsObservable.TakeUntilDestroy(this).Subscribe(_ => SetCategoryHeader());
            openClipListSignal.AsObservable.TakeUntilDestroy(this).Subscribe(_ => switchToClipList());
        }

        private void OnEnable()
        {
            SetCategoryHeader();
        }

        private void SetCategoryHeader()
        {
            // Ends the clip mode's category-title subscription, so a later category change cannot
            // overwrite the fixed title set below.
            disposable?.Dispose();
            hamburgerButtonImage.sprite = backSprite;
            titleText.SetText(LocManager.LocalizeString("TL9QSFNN7X"));
            hamburgerButton.onClick.RemoveAllListeners();
            hamburgerButton.onClick.AsObservable().TakeUntilDestroy(this).Subscribe(__ => openClipListSignal.Fire());
        }
        
        private void SetClipHeader()
        {
            disposable?.Dispose();
            // The subscription is stored in the field so the next mode switch can dispose it. A
            // null category shows a localized fallback title instead of a name.
            disposable = highlightCenterState.CurrentCategory.TakeUntilDestroy(this).Subscribe(category =>
            {
                if (category == null)
                {
                    titleText.SetText(LocManager.LocalizeString("0AJD5YM2TR"));
                }
                else
                {
                    titleText.SetText(category.name);
                }                
            });
        }

        public class Factory : Factory<HighlightCenterHamburger>{}
    }
}
