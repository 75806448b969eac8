/*
 * Switches the results tab between the category grid and the detail panel for one category, and
 * fills that panel's header from the chosen category. Start mirrors the shared ResultState.Loading
 * flag onto the loading spinner and wires the back button to return to the grid. Both
 * subscriptions end when this object is destroyed. SwitchContainer decides which panels are
 * active, and ApplyEventInfo writes the header texts.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using UniRx;
using TaldeVik.Core;

namespace TaldeVik.Tabs.ResultsTab
{
    public class ResultInfoController : MonoBehaviour
    {
        #region Seriliasaed Field
        [SerializeField] private GameObject resultContainer;
        [SerializeField] private GameObject resultInfoContainer;
        [SerializeField] private GameObject firstContainer;
        [SerializeField] private Button goBack;
        [SerializeField] private TextMeshProUGUI value;
        [SerializeField] private TextMeshProUGUI athlete;
        [SerializeField] private GameObject eventInfoContainer;
        [SerializeField] private TextMeshProUGUI buttonText;
        #endregion
        #region Private Field
        private CompositeDisposable currentScrollDisposable = new CompositeDisposable();
        private readonly int LOADING_ANIM_BOOl= Animator.StringToHash("Show");
        [Inject] private ResultState resultstate;
        [Inject] private IPaginatedDataSource<ResultsInfoJson> resultinfojson;
        [SerializeField] private GameObject animatorContainer;
        [SerializeField] private Animator loadingUI;
        [SerializeField] private GameObject emptyContainer;
        private const int LoadNextPageElementBuffer = 10;
        #endregion
        void Start()
        {
            #region Subscriber

            resultstate.Loading
                .TakeUntilDestroy(this)
                .Subscribe(loading =>
                {
                    animatorContainer.SetActive(loading);
                    loadingUI.SetBool(LOADING_ANIM_BOOl, loading);
                });
            goBack
                .OnClickAsObservable()
                .TakeUntilDestroy(this)
                .Where(_ => resultInfoContainer.activeInHierarchy)
                .Subscribe(_ =>
                {
                    SwitchContainer(true);
                });
            #endregion
        }
        #region Controller Method
        //if  state is true show  eventlaoder else show  descriptioncontainer
        public void SwitchContainer(bool state)
        {
            // The two grid containers always take the opposite state to the detail container, so
            // only one view shows at a time.
            resultContainer.SetActive(state);
            firstContainer.SetActive(state);
            resultInfoContainer.SetActive(!state);
        }
        public void ApplyEventInfo(Results.ResultsTab results)
        {
            buttonText.text = results.name;
            // Only the first character is capitalised, so "sprint" becomes "Sprint". An empty
            // result_category makes First() throw.
            value.text = results.result_category.First().ToString().ToUpper() + results.result_category.Substring(1);
            // Team categories leave the athlete column heading blank.
            if (results.has_teams)
            {
                athlete.text = string.Empty;
            }
            else
            {
                athlete.text = "Athlete";
            }
        }
        #endregion
    }
}
