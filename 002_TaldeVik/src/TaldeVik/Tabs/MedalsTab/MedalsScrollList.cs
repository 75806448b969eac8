/*
 * Turns each new medals list published by the injected MedalsTab into a scroll list builder and
 * fires the refresh signal with it. Zenject supplies the tab through Construct, and Start
 * subscribes to the tab's list property until this object is destroyed, skipping null lists.
 */
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

namespace TaldeVik.Tabs.MedalsTab
{
    public class MedalsScrollList : MonoBehaviour
    {
        private MedalsTab medalsTabState;

        [Inject] private MedalScrollListBuilder.Factory medalScrollListBuilder;

        [Inject] private UI.RefreshScrollListSignal refreshScrollListSignal;

        public MedalsScrollList()
        {
        }

        [Inject]
        public void Construct(MedalsTab medals)
        {
            medalsTabState = medals;
        }

        private void Start()
        {
            medalsTabState.refreshMedalsList
                .Where(list => list != null)
                .TakeUntilDestroy(this)
                .Subscribe(list => refreshScrollListSignal.Fire(medalScrollListBuilder.Create(list)));
        }

        public class Factory : Factory<MedalsScrollList>
        {
        }
    }

    [System.Serializable]
    public class MedalsData
    {
        /// <summary>
        /// True for rows at even positions (0, 2, 4...), set by MedalsTab to choose the row colour;
        /// it is a flag, not a number.
        /// </summary>
        public bool index;
        public string organization_name;
        public string organization_flag_url;
        public string rank;
        public string gold;
        public string silver;
        public string bronze;
        public string total;
    }
}
