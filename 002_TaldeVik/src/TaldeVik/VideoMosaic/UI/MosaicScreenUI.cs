/*
 * Button overlay for one mosaic screen. Its main button and a separate play button report the
 * screen id it was given, and it can show a tutorial object and toggle interactability.
 */
using TaldeVik.Analytics;
using TaldeVik.Configuration;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TaldeVik.VideoMosaic.UI
{
    [RequireComponent(typeof(Button))]
    public class MosaicScreenUI : MonoBehaviour
    {
        Button uiButton;

        [SerializeField]
        private Button playButton;

        [SerializeField]
        private GameObject tutorialObject;

        [SerializeField]
        int id;

        /// <summary>
        /// The listeners read the id field at click time; each call adds new listeners without
        /// removing earlier ones.
        /// </summary>
        public void Init(int i, System.Action<int> OnScreenPlay = null, System.Action<int> OnScreenGaze = null)
        {
            id = i;
            uiButton = GetComponent<Button>();

            if(OnScreenGaze != null)
                uiButton.onClick.AddListener(() => OnScreenGaze(id));

            if(OnScreenPlay != null)
                playButton.onClick.AddListener(() => OnScreenPlay(id));
        }

        public void ShowTutorial(bool active)
        {
            tutorialObject.SetActive(active);
        }

        /// <summary>
        /// Sets the main button's interactable state to the argument, using the button cached by
        /// Init. MosaicUI passes true for the selected screen and false for the one it leaves.
        /// </summary>
        public void SetLocked(bool active)
        {
            uiButton.interactable = active;
        }
    }
}
