using System.Collections.Generic;
using UnityEngine;
using UniRx;
using TaldeVik.Tabs.ResultsTab;

namespace TaldeVik.Tabs.ResultsTab
{
    public class ResultState
    {
        #region publicField
        public ReactiveProperty<Results.ResultsTabHolder> activeItem = new ReactiveProperty<Results.ResultsTabHolder>();
        public ReactiveProperty<List<Results.ResultsTabHolder>> refreshResultList = new ReactiveProperty<List<Results.ResultsTabHolder>>();

        //for individual category 
        public ReactiveProperty<List<ResultsInfoTab>> resultlist = new ReactiveProperty<List<ResultsInfoTab>>();
        // baseurl of the current category-results
        public ReactiveProperty<string> url = new ReactiveProperty<string>();

        //loading sign when the  animation is played 
        public BoolReactiveProperty Loading = new BoolReactiveProperty(false);
        #endregion
        #region Controller
        // set the current event in the list 
        public void SetEventList(List<ResultsInfoTab> _eventList)
        {
            resultlist.SetValueAndForceNotify(_eventList);
        }
        //set a pair of events in the scrolllist(1 row 2 column) and put them in a list
        public List<Results.ResultsTabHolder> GetResultsHolderList(Results.ResultsTab[] data)
        {
            List<Results.ResultsTabHolder> resultsTabHolders = new List<Results.ResultsTabHolder>();
            for (int i = 0; i < data.Length; i += 2)
            {
                var holder = new Results.ResultsTabHolder();

                holder.tabLeft = data[i];
                if (i + 1 < data.Length)
                {
                    holder.tabRight = data[i + 1];
                }

                resultsTabHolders.Add(holder);
            }
            return resultsTabHolders;
        }

        // refresh the list 
        public void SetCategoryList(List<Results.ResultsTabHolder> list)
        {
            refreshResultList.SetValueAndForceNotify(list);
        }
        #endregion
    }
}
