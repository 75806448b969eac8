/*
 * Shows a paged image tutorial over the social tab. On Start it shows a loader and waits for a
 * non-null current game. It then reads a configuration URL from that game, downloads JSON that
 * lists image URLs, and builds one page per image, the pagination toggles and the button handlers.
 * Activate shows the tutorial and hides the given objects, either on demand or when the
 * PlayerPrefs flag says it has not been seen; exiting or reaching the last page sets that flag. A
 * load failure hides the tutorial and blocks later activation. Page flips and exits are logged to
 * analytics, with durations taken from Time.time.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using UnityEngine.UI.Extensions;
using UniRx;
using TaldeVik.Analytics;
using TaldeVik.Core;
using UnityEngine.Events;
using System;
using System.Collections.Generic;

namespace TaldeVik.Multiplayer
{
    public class SocialTabTutorial : MonoBehaviour
    {
        /////// Page Parameters ///////

        [SerializeField]
        private GameObject loader = null;

        /// <summary>
        /// Title shown when the tutorial is opened manually.
        /// </summary>
        [SerializeField]
        private Text titleTutorial = null;

        /// <summary>
        /// Title shown when the tutorial opens automatically for a player who has not seen it.
        /// </summary>
        [SerializeField]
        private Text titleGetStartedWithVR = null;

        [Header("Page Parameters")]
        [SerializeField]
        private HorizontalScrollSnap pageControl = null;

        [SerializeField]
        private RectTransform contentHolder = null;

        [SerializeField]
        private URLImage contentPrefab = null;


        /// <summary>
        /// Replaced by the downloaded list; its length defines the last page index used by
        /// ToggleControlButtons and OnPageChange.
        /// </summary>
        [SerializeField]
        private string[] tutorialImageList =null;

        /// <summary>
        /// Overlay that is reparented under the first content page once the pages are built.
        /// </summary>
        [SerializeField]
        GameObject firstPage = null;

        [SerializeField]
        GameObject lastPage = null;


        /////// Pagination ///////

        [Header("Pagination")]
        [SerializeField]
        private ToggleGroup paginationHolder = null;

        /// <summary>
        /// Template toggle; it is also kept as the first entry of paginationToggles.
        /// </summary>
        [SerializeField]
        private Toggle paginationButton = null;

        /////// Scroll Control ///////

        [Header("Scroll Control")]

        [SerializeField]
        private Button nextButton = null;
        [SerializeField]
        private Button previousButton = null;

        /// <summary>
        /// Advances to the next page just as nextButton does, and stays visible on page 0 where
        /// nextButton is hidden.
        /// </summary>
        [SerializeField]
        private Button firstPageButton = null;
        [SerializeField]
        private Button lastPageButton = null;

        
        /////// Exit Buttons /////// 
        
        [Header("Exit Buttons")]
        [SerializeField]
        private Button closeButton = null;
        [SerializeField]
        private Button skipButton = null;


        /////// Border /////// 

        [Header("Border")]
        [SerializeField]
        private Image borderImage = null;
        /// <summary>
        /// Border used for manual opens, which show the close button.
        /// </summary>
        [SerializeField]
        private Sprite closeButtonBorder = null;
        /// <summary>
        /// Border used for automatic opens, which show the skip button.
        /// </summary>
        [SerializeField]
        private Sprite skipButtonBorder = null;
        
        [Inject]
        ApplicationState applicationState = null;

        [Inject]
        AnalyticsManager analytics = null;

        /// <summary>
        /// Taken from the current game's table menu parameters in HandleDatabaseLoaded.
        /// </summary>
        private string configurationURL;
        /// <summary>
        /// Set in Activate only when the tutorial is actually shown; ExitTutorial measures the
        /// total duration from it.
        /// </summary>
        private float tutorialStartedTime;
        /// <summary>
        /// Reset on every page change and on every ActivateObjects call, so flip timing counts from
        /// the last change or the last show or hide.
        /// </summary>
        private float currentPageStartTime;
        /// <summary>
        /// Page the user was on before the latest change; it is reported with the time spent on
        /// that page.
        /// </summary>
        private int oldPage;

        List<GameObject> contentPages = new List<GameObject>();
        List<Toggle> paginationToggles = new List<Toggle>();
        private const string SeenTutorialString = "SocialTabTutorialCompleted";
        /// <summary>
        /// Objects passed to Activate; they are toggled to the opposite state of the tutorial each
        /// time ActivateObjects runs.
        /// </summary>
        GameObject[] deactivedObjects;
        /// <summary>
        /// Cleared for good by HandleTutorialLoadFailed; after that, Activate returns immediately.
        /// </summary>
        private bool canShowTutorial = true;

        /// <summary>
        /// Persisted as 1 or 0 under SeenTutorialString; a missing key reads as 0, so a new player
        /// counts as not having seen it.
        /// </summary>
        private bool seenTutorial
        {
            set { PlayerPrefs.SetInt(SeenTutorialString, value ? 1 : 0); }
            get { return PlayerPrefs.GetInt(SeenTutorialString, 0) == 1; }
        }

        /// <summary>
        /// The first and last page overlays stay hidden until InitializeTutorialPages attaches them
        /// to real pages. Each non-null game value runs HandleDatabaseLoaded, and the subscription
        /// ends when this component is destroyed.
        /// </summary>
        public void Start()
        {
            loader.SetActive(true);
            lastPage.SetActive(false);
            firstPage.SetActive(false);

            applicationState.CurrentGame.Where(game => game != null)
                                        .TakeUntilDestroy(this)
                                        .Subscribe(HandleDatabaseLoaded);
        }
        
        /// <summary>
        /// A manual open always shows the tutorial and logs it. An automatic open shows it only
        /// while seenTutorial is false; otherwise ActivateObjects(false) hides it and turns the
        /// passed objects back on. For example, Activate(objs) after the player has completed the
        /// tutorial leaves the tutorial hidden and objs active.
        /// </summary>
        public void Activate(GameObject[] objectsToDeactivate,bool isManual=false)
        {
            if (!canShowTutorial)
            {
                return;
            }

            bool activateTutorial = false;

            
            if (isManual)
            {
                activateTutorial = true;
                analytics.LogEvent_SocialTabTutorialActivatedManually();
            }

            else if (!seenTutorial)
            {
                activateTutorial = true;
            }

            if (activateTutorial)
            {
                tutorialStartedTime = Time.time;
            }                        

            // Stored before ActivateObjects so those objects are switched to the inverse of the
            // tutorial's visibility.
            deactivedObjects = objectsToDeactivate;
           

            ActivateObjects(activateTutorial);

            // Runs even when the tutorial stays hidden; it then shows no exit button but still
            // sets the title and border.
            ActivateExitButton(isManual, activateTutorial);
        }

        private void HandleDatabaseLoaded(Game database)
        {
            configurationURL = database.game.tableMenuParams.socialTabTutorialConfigurationURL;
            // An empty URL is treated as a load failure, so the tutorial is hidden and Activate is
            // disabled.
            if (string.IsNullOrEmpty(configurationURL))
            {
                HandleTutorialLoadFailed(new Exception("Could not load url"));
                return;
            }

            // Downloads the configuration, parses it as SocialTabTutorialData and sends download
            // or parse errors to HandleTutorialLoadFailed. The request is dropped if this
            // component is destroyed.
            ObservableWWW.Get(configurationURL).TakeUntilDestroy(this)
                        .Select(JsonUtility.FromJson<SocialTabTutorialData>)
                        .DoOnError(HandleTutorialLoadFailed)
                        .Subscribe(HandleTutorialDataLoaded);
        }

        private void HandleTutorialLoadFailed(Exception e)
        {
            // Hides the tutorial, restores the stored objects and resets the page only if it is
            // currently visible; the flag below is cleared either way.
            if (this.gameObject.activeInHierarchy)
            {
                ActivateObjects(false);
            }

            canShowTutorial = false;
        }

        private void HandleTutorialDataLoaded(SocialTabTutorialData data)
        {
            // A null or empty image list counts as a failure; this also ensures that
            // contentPages[0] exists in InitializeTutorialPages.
            if (data == null || data.tutorialImages == null || data.tutorialImages.Length == 0)
            {
                HandleTutorialLoadFailed(new Exception("Tutorial image list is empty"));
                return;
            }

            tutorialImageList = data.tutorialImages;

            // Pages must be built first, because InitializePagination sizes itself from
            // contentPages.Count.
            InitializeTutorialPages();
            InitializePageControls();
            InitializePagination();


            // The loader is hidden only on success; on failure the whole tutorial object is
            // deactivated instead.
            loader.SetActive(false);
        }

        private void InitializeTutorialPages()
        {
           
            // The list is cleared so that it mirrors only the images of the current download.
            contentPages.Clear();

            foreach (string imageUrl in tutorialImageList)
            {
                
                // One URLImage instance per URL, added to the scroll snap in list order, so page
                // index N shows tutorialImageList[N].
                var content = Instantiate(contentPrefab.gameObject).GetComponent<URLImage>();
                content.SetImage(imageUrl);
                contentPages.Add(content.gameObject);
                pageControl.AddChild(content.gameObject);

            }

            // With a single image, the first and last overlays are both parented to the same page.
            GameObject first = contentPages[0];
            firstPage.transform.SetParent(first.transform, false); 
            firstPage.SetActive(true);

            GameObject last = contentPages[contentPages.Count - 1];
            lastPage.transform.SetParent(last.transform, false);
            lastPage.SetActive(true);


            // From here on, page changes drive the button visibility, analytics, completion and
            // pagination in OnPageChange.
            pageControl.OnSelectionPageChangedEvent.AddListener(OnPageChange);
 

        }

        private void InitializePageControls()
        {
            firstPageButton.onClick.AddListener(NextPage);
            nextButton.onClick.AddListener(NextPage);
            previousButton.onClick.AddListener(PreviousPage);


            // Each exit button stores its close context in a static analytics field before
            // ExitTutorial logs the close.
            lastPageButton.onClick.AddListener(() => { AnalyticsManager.socialTabTutorialClosedContext = AnalyticsManager.SocialTabTutorialClosedContext.Completed; ExitTutorial(); });

            closeButton.onClick.AddListener(() => { AnalyticsManager.socialTabTutorialClosedContext = AnalyticsManager.SocialTabTutorialClosedContext.Closed; ExitTutorial(); });

            skipButton.onClick.AddListener(() => { AnalyticsManager.socialTabTutorialClosedContext = AnalyticsManager.SocialTabTutorialClosedContext.Skipped; ExitTutorial(); });

        }

        /// <summary>
        /// Keeps the template toggle as the first entry and clones it until there is one toggle per
        /// page. For example, 4 pages give the template plus 3 clones. All toggles start off, and
        /// the first one (the template) is hidden.
        /// </summary>
        private void InitializePagination()
        {
            paginationToggles.Clear();
            paginationToggles.Add(paginationButton);

            int deltaNeededCount = contentPages.Count;

            int paginationCount = paginationToggles.Count;

          
       
            while (paginationCount < deltaNeededCount)
            {
                Toggle newToggle = Instantiate(paginationButton.gameObject).GetComponent<Toggle>();
                // Passing false keeps the prefab's local layout values instead of preserving its
                // world position.
                newToggle.transform.SetParent(paginationHolder.transform, false);
                paginationToggles.Add(newToggle);

                paginationCount = paginationToggles.Count;
            }

            paginationToggles.ForEach(delegate (Toggle toggle)
            {
                toggle.isOn = false;
            });

            paginationToggles[0].gameObject.SetActive(false);
          
        }

        /// <summary>
        /// Both arrows are shown first and then narrowed by page. Page 0 hides both, leaving
        /// firstPageButton to advance. The last index hides only next. For example, with 3 images
        /// page 1 shows both, and page 2 shows only previous. With a single image the page 0 branch
        /// wins.
        /// </summary>
        private void ToggleControlButtons(int pageNo)
        {

            nextButton.gameObject.SetActive(true);
            previousButton.gameObject.SetActive(true);

            if (pageNo == 0)
            {
                nextButton.gameObject.SetActive(false);
                previousButton.gameObject.SetActive(false);
            }

            else if (pageNo == tutorialImageList.Length - 1)
            {
                nextButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// When the page really changes, the previous page and the seconds spent on it are logged.
        /// Landing on the last index logs completion and marks the tutorial as seen every time it
        /// is reached.
        /// </summary>
        private void OnPageChange(int pageNo)
        {
            // Log When User Flips a Page
            if (oldPage != pageNo)
            {
                
                float timeBetweenSwipes = Time.time - currentPageStartTime;
                

                analytics.LogEvent_SocialTabTutorialPageFlipped(oldPage, timeBetweenSwipes);
                oldPage = pageNo;
                currentPageStartTime = Time.time;

            }

            ToggleControlButtons(pageNo);

            if (pageNo == tutorialImageList.Length - 1)
            {
                analytics.LogEvent_SocialTabTutorialCompleted();
                OnTutorialCompleted();
            }

            TogglePagination(pageNo);

        }

        private void TogglePagination(int pageNo)
        {
            // Pagination is hidden on the first page and shown on every later page.
            if (pageNo < 1)
            {
                paginationHolder.gameObject.SetActive(false);
                return;
            }

            paginationHolder.gameObject.SetActive(true);
        }

        private void NextPage()
        {
            pageControl.NextScreen();
        }

        private void PreviousPage()
        {
            pageControl.PreviousScreen();
        }

        /// <summary>
        /// Only one exit button can be visible. A manual open uses the close button, the tutorial
        /// title and the close border. An automatic open uses the skip button, the get-started
        /// title and the skip border. The button is shown only if activate is true. Pagination
        /// starts hidden because the tutorial opens on page 0.
        /// </summary>
        private void ActivateExitButton(bool isManual, bool activate)
        {
            closeButton.gameObject.SetActive(false);
            skipButton.gameObject.SetActive(false);

            Button toggledButton = isManual ? closeButton : skipButton;
            toggledButton.gameObject.SetActive(activate);

            titleGetStartedWithVR.gameObject.SetActive(false);
            titleTutorial.gameObject.SetActive(false);

            Text toggledTitle = isManual ? titleTutorial : titleGetStartedWithVR;
            toggledTitle.gameObject.SetActive(true);

            borderImage.sprite = isManual ? closeButtonBorder : skipButtonBorder;

            paginationHolder.gameObject.SetActive(false);
           
        }

        /// <summary>
        /// Always returns the scroll snap to page 0 and resets flip tracking, even when hiding, so
        /// the next open starts at the first page.
        /// </summary>
        void ActivateObjects(bool activate)
        {
            this.gameObject.SetActive(activate);

            if (deactivedObjects != null)
            {
                foreach (GameObject obj in deactivedObjects)
                {
                    obj.SetActive(!activate);
                }
            }

            pageControl.GoToScreen(0);
            ToggleControlButtons(0);

            oldPage = 0;
            currentPageStartTime = Time.time;
        }

        void ExitTutorial()
        {
            // Measured from tutorialStartedTime, which Activate set when the tutorial was shown.
            float tutorialDuration = Time.time - tutorialStartedTime;
            

            analytics.LogEvent_SocialTabTutorialClosed(pageControl.CurrentPage, tutorialDuration);
            // Closing, skipping or finishing all mark the tutorial as seen, so later automatic
            // Activate calls keep it hidden.
            OnTutorialCompleted();

            ActivateObjects(false);
        }

        void OnTutorialCompleted()
        {
            seenTutorial = true;
        }


        /// <summary>
        /// Shape of the downloaded JSON: an object whose tutorialImages field holds the image URLs
        /// in page order.
        /// </summary>
        [Serializable]
        public class SocialTabTutorialData
        {
            public string[] tutorialImages;
        }

        public class Factory : Factory<SocialTabTutorial>
        {
        }

    }
}
