/*
 * Builds and drives the UI overlays for the MosaicScreenSetup on the same object. Awake creates
 * one MosaicScreenUI for each non-hero screen that has a prefab for its type, aligned to that
 * screen's renderer. Start binds each overlay to its screen id and then, at the end of the frame,
 * selects an initial screen. Selections go through PlayOnScreen into the setup's OnScreenClick.
 * Tutorial hints shown in magic window mode stay hidden once the user selects a screen there,
 * tracked by a PlayerPrefs flag. Overlays are built only when the setup has more than one non-hero
 * screen.
 */
using TaldeVik.Analytics;
using TaldeVik.Services.VrInput;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Zenject;

namespace TaldeVik.VideoMosaic.UI
{
    [RequireComponent(typeof(MosaicScreenSetup))]
    public class MosaicUI : MonoBehaviour
    {
        [SerializeField]
        List<MosaicScreenPrefab> screenUIPrefabList;

        [SerializeField]
        Transform uiBase;

        MosaicScreenSetup screenSetup;
        Dictionary<int, MosaicScreenUI> screenUIs;
        List<MosaicScreenUI> screenUIList;

        [Inject]
        MagicWindowSignal magicWindowSignal;

        [Inject]
        DiContainer Container;

        private int currentScreenId { get { return screenSetup.currentScreenId; } }
        private const string mosaicPlayerPrefString = "MOSAIC_SHOWN_TUTORIAL";

        /// <summary>
        /// Persisted in PlayerPrefs as 1 or 0, so a dismissed tutorial stays dismissed across
        /// sessions.
        /// </summary>
        private bool shownTutorial
        {
            get
            {
                return PlayerPrefs.GetInt(mosaicPlayerPrefString, 0) == 1;
            }
            set
            {
                PlayerPrefs.SetInt(mosaicPlayerPrefString, value == false ? 0 : 1);
            }
        }

        void Awake()
        {
            screenSetup = GetComponent<MosaicScreenSetup>();
            screenUIs = new Dictionary<int, MosaicScreenUI>();
            screenUIList = new List<MosaicScreenUI>();

            if (screenSetup.NonHeroScreens.Count > 1)
            {
                SetupUI();
            }
        }

        void SetupUI()
        {
            foreach (var screen in screenSetup.screens)
            {
                if (screen.id == screenSetup.heroId)
                {
                    continue;
                }
                var configuration = screenUIPrefabList.Find(x => x.screenType == screen.screenType);

                if (configuration == null)
                {
                    continue;
                }

                var screenUI = Container.InstantiatePrefab(configuration.screenUIPrefab.gameObject).GetComponent<MosaicScreenUI>();
                // Passing false keeps the prefab's local values rather than preserving its world
                // placement.
                screenUI.transform.SetParent(uiBase, false);

                //Align UI object with its respective Screen setup
                SetAccordingToLocalBounds(screenUI.GetComponent<RectTransform>(), screen.renderer);

                screenUIList.Add(screenUI);
            }

            magicWindowSignal.AsObservable.Subscribe(OnVrModeChange).AddTo(this);
        }

        /// <summary>
        /// Uses the same filter and order as SetupUI, so the i-th overlay belongs to the i-th
        /// filtered screen, whose id becomes its key in screenUIs. A tutorial is shown only in
        /// magic window mode and only if it was never dismissed.
        /// </summary>
        void InitUI()
        {
            var nonheroScreens = screenSetup.screens.FindAll(x => x.id != screenSetup.heroId && screenUIPrefabList.Find(p => p.screenType == x.screenType) != null);

            for (int i = 0; i < nonheroScreens.Count; i++)
            {
                if (i >= screenUIList.Count)
                    break;

                var UI = screenUIList[i];

                UI.Init(nonheroScreens[i].id, PlayOnScreen, PlayOnMagicWindow);
                UI.ShowTutorial(PlatformManager.IsMagicWindow() && !shownTutorial);
                screenUIs.Add(nonheroScreens[i].id, UI);
            }
        }
        void OnVrModeChange(bool isMagicWindow)
        {
            ToggleTutorial(isMagicWindow);
        }

        /// <summary>
        /// Runs after this object's Awake, so the overlays created in SetupUI already exist when
        /// InitUI binds them.
        /// </summary>
        void Start()
        {
            if (screenSetup.NonHeroScreens.Count > 1)
            {
                InitUI();
            }

            StartCoroutine(StartOnScreen());
        }

        /// <summary>
        /// Waits until the end of the frame, then selects the setup's remembered screen if any
        /// screen has that id. Otherwise it selects the first screen, or id 1 when the list is
        /// empty. The remembered id comes from MosaicPlaybackManager when it creates the setup, so
        /// a rebuild keeps the user's choice.
        /// </summary>
        IEnumerator StartOnScreen()
        {
            yield return new WaitForEndOfFrame();
            int playOnScreen = 1;

            if (screenSetup.screens.Count > 0)
            {
                playOnScreen = screenSetup.screens[0].id;
            }
            screenSetup.screens.ForEach(screen =>
            {
                if (screen.id == currentScreenId)
                {
                    playOnScreen = currentScreenId;
                }
            });
            PlayOnScreen(playOnScreen);
        }

        /// <summary>
        /// Unlocks the overlay of the screen being left, passes the selection to the setup, then
        /// locks the new overlay and hides its tutorial. currentScreenId must be read before
        /// OnScreenClick updates it, since that is how the screen being left is found. Ids of 0 or
        /// below are never unlocked.
        /// </summary>
        void PlayOnScreen(int i)
        {
            if (currentScreenId > 0 && screenUIs.ContainsKey(currentScreenId))
            {
                screenUIs[currentScreenId].SetLocked(false);
            }

            screenSetup.OnScreenClick(i);

            if (screenUIs.ContainsKey(i))
            {
                screenUIs[i].SetLocked(true);
                screenUIs[i].ShowTutorial(false);
            }
        }

        /// <summary>
        /// Gaze clicks select a screen only in magic window mode, where they also dismiss the
        /// tutorial permanently.
        /// </summary>
        void PlayOnMagicWindow(int i)
        {
            if (PlatformManager.IsMagicWindow())
            {
                ToggleTutorial(false);
                PlayOnScreen(i);
                shownTutorial = true;
            }
        }

        /// <summary>
        /// Shows hints only when asked and not yet dismissed; the current screen's overlay is
        /// skipped either way.
        /// </summary>
        void ToggleTutorial(bool show)
        {
            var isShown = show;
            if (show == true && shownTutorial == false)
            {
                isShown = true;
            }
            else
            {
                isShown = false;
            }

            foreach (var screenUI in screenUIs)
            {
                if (screenUI.Key == currentScreenId)
                {
                    continue;
                }

                screenUI.Value.ShowTutorial(isShown);
            }
        }

        /// <summary>
        /// Zeroes the renderer's rotation while reading its world bounds, so the box fits the
        /// unrotated mesh, then restores it. The overlay is centred on that box, given the
        /// renderer's rotation, and scaled so its sizeDelta spans the box; e.g. a box 2 units wide
        /// over a 200-wide rect gives an x scale of 0.01. The box starts at the transform position,
        /// so it also encloses that point.
        /// </summary>
        void SetAccordingToLocalBounds(RectTransform rTransform, Renderer obj)
        {
            Quaternion rotation = obj.transform.rotation;
            obj.transform.rotation = Quaternion.Euler(0f, 0f, 0f);

            var localBounds = new Bounds(obj.transform.position, Vector3.zero);
            localBounds.Encapsulate(obj.bounds);
            Debug.Log($"The local bounds of this model is {localBounds}");

            obj.transform.rotation = rotation;

            rTransform.rotation = obj.transform.rotation;
            rTransform.position = new Vector3(localBounds.center.x, localBounds.center.y, localBounds.center.z);
            rTransform.localScale = new Vector3(localBounds.size.x / rTransform.sizeDelta.x, localBounds.size.y / rTransform.sizeDelta.y, localBounds.size.z);
        }

        /// <summary>
        /// Pairs an overlay prefab with the screen type it is used for; screens whose type has no
        /// entry get no overlay.
        /// </summary>
        [System.Serializable]
        public class MosaicScreenPrefab
        {
            public MosaicScreenUI screenUIPrefab;
            public MosaicScreenType screenType;
        }
    }

}
