/*
 * Drives the button that opens and closes the CDI view. Its sprite follows cdiViewState.IsActive,
 * and a click flips that state; closing also makes cdiToggleGroup transparent and stops it taking
 * raycasts. The button deactivates itself when the current content video's Type is "360".
 */
using TaldeVik.Data.Repositories;
using TaldeVik.Environment;
using TaldeVik.Services.VrInput;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class CDIButtonToggle : MonoBehaviour
{
    [Inject] EnvironmentProvider environmentProvider;
    [Inject] CDIViewState cdiViewState;
    [Inject] IVrHeadset headset;
    [SerializeField] private Sprite showSprite;
    [SerializeField] private Sprite hideSprite;
    [SerializeField] private CanvasGroup cdiToggleGroup;

    Image cdiButtonImage;
    Button cdiButton;

    private void OnEnable()
    {
        cdiButtonImage = gameObject.GetComponent<Image>();
        cdiButton = gameObject.GetComponent<Button>();

        // All subscriptions are made in OnEnable with TakeUntilDisable, so each enable creates one
        // fresh set and disabling ends them. Null videos are skipped.
        environmentProvider.CurrentContentVideo.TakeUntilDisable(this).Where(contentvideo => !(contentvideo == null)).Subscribe(contentvideo =>
        {
            gameObject.SetActive(contentvideo.Type != "360");
        });

        //when cdi is opened/closed
        cdiViewState.IsActive.TakeUntilDisable(this).Subscribe(UpdateButtonSprite);

        //when cdi is opened/closed button is clicked
        cdiButton.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ =>
        {
            cdiViewState.SetIsActive(!cdiViewState.IsActive.Value);
            if (!cdiViewState.IsActive.Value)
            {
                cdiToggleGroup.alpha = 0f;
                cdiToggleGroup.blocksRaycasts = false;
            }
        });
    }

    private void UpdateButtonSprite(bool isCDIShowing)
    {
        // Shows the hide sprite while CDI is open and the show sprite while it is closed.
        cdiButtonImage.sprite = isCDIShowing ? hideSprite : showSprite;
    }
}
