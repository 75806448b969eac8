/*
 * Hosts the home screen: it builds one tab per page, tracks the page whose tab is on, and acts as
 * the final content loader. Loading fires the selected signal and builds the content's model if it
 * has a builder. It then asks the environment to load the content and activates the current page
 * again; a build error fires the error signal instead. The view shows or hides with the view
 * state's IsActive, and it activates the current page again when shown or on a refresh signal.
 */
using System;
using TaldeVik.Security;
using UnityEngine;
using Zenject;
using UniRx;
using TaldeVik.Environment;
using TaldeVik.Utils;
using UnityEngine.UI;
using TaldeVik.Analytics;

namespace TaldeVik.Discovery
{
    public class HomeView : MonoBehaviour, IContentLoader
    {
        [SerializeField]
        private ContentPage[] pages;
        [SerializeField]
        private ToggleGroup tabsParent;

        [SerializeField]
        private CanvasGroup canvasGroup;

        [Inject]
        private CDIViewState cdiViewState;
        [Inject]
        private DiscoveryTab.Factory tabFactory;
        [Inject]
        private ContentSelectedSignal contentSelectedSignal;
        [Inject]
        private ContentLoadErrorSignal contentLoadErrorSignal;
        [Inject]
        private EnvironmentProvider environmentProvider;
        [Inject]
        private RefreshIntentSignal refreshIntentSignal;
        [Inject]
        private AnalyticsManager analytics;

        [SerializeField]
        private Animator animator;
        private readonly int showHash = Animator.StringToHash("Show");

        private CompositeDisposable tabsDisposable;
        private ContentPage currentPage;

        private void Start()
        {
            canvasGroup.alpha = 0f;
            InitializeTabs();
        }

        private void OnEnable()
        {
            // TakeUntilDisable ends both subscriptions on disable, so each enable subscribes anew
            // without stacking handlers.
            cdiViewState
            .IsActive
            .TakeUntilDisable(this)
            .Subscribe(Show);

            refreshIntentSignal
            .AsObservable
            .TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                currentPage?.Activate();
            });
        }

        public IObservable<Unit> LoadContent(Data.Content content)
        {
            Debug.Log("Load content");
            contentSelectedSignal.Fire();
            if (content.ModelBuilder != null)
            {
                // The build subscription is not kept, so it runs to its end whatever happens to
                // the tile that started it.
                content.ModelBuilder.Build(content.id)
                .Subscribe(s =>
                {
                    Debug.Log("LOADED: " + s);
                    environmentProvider.LoadContent(content.id);
                    currentPage.Activate();
                }, error => { Debug.LogException(error); contentLoadErrorSignal.Fire(); });
            }
            else
            {
                environmentProvider.LoadContent(content.id);
                currentPage.Activate();
            }

            // Returns a completed unit at once without waiting for the build; a failure reaches
            // tiles only through the error signal.
            return Observable.ReturnUnit();
        }

        public void Refresh()
        {
            currentPage.Activate();
        }

        private void InitializeTabs()
        {
            tabsDisposable = new CompositeDisposable();

            // With switch-off disallowed, the group keeps one tab on once one has been selected.
            tabsParent.allowSwitchOff = false;
            //set page titles
            for (int i = 0; i < pages.Length; i++)
            {
                var page = pages[i];

                var tab = tabFactory.Create();
                tab.Title = page.PageTitle;
                tab.TabToggle.group = tabsParent;
                tab.transform.SetParent(tabsParent.transform);
                tab.transform.Reset();

                var pageCached = page;
                // Copies i, which the for loop shares across iterations; without the copy, every
                // handler would log pages.Length.
                var tabId = i;
                tab.TabToggle.OnValueChangedAsObservable()
                .DistinctUntilChanged()
                .Subscribe(isActive =>
                 {
                     if (isActive)
                     {
                         pageCached.Activate();
                         analytics.LogEvent_TabSelected(tabId.ToString());
                         tab.Animator.SetBool("Selected", true);
                         currentPage = pageCached;
                     }
                     else
                     {
                         pageCached.Deactivate();
                         tab.Animator.SetBool("Selected", false);
                     }
                 }).AddTo(tabsDisposable);

                // Toggle first tab as selected and enable
                if (i == 0)
                {
                    // Turning the first toggle on runs the handler above, which activates the
                    // first page and sets currentPage.
                    tab.TabToggle.isOn = true;
                    tab.Animator.SetBool("Selected", true);
                }
            }
        }

        // Fade toggle & activate scroll window
        public void Show(bool show)
        {
            animator.SetBool(showHash, show);
            if (show)
            {
                // Refreshing contents with a new reference
                currentPage?.Activate();
            }
        }
    }
}
