/*
 * Connects the ResultInfoElementItem pool to a list of ResultsInfoTab entries through
 * DataScrollListBuilder. The nested Factory takes the list at runtime and the pool from the
 * container.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TaldeVik.UI;
using Zenject;

namespace TaldeVik.Tabs.ResultsTab
{ 
    public class ResultInfoScrollListBuilder : DataScrollListBuilder<ResultsInfoTab>
    {
        public ResultInfoScrollListBuilder(ResultInfoElementItem.Pool pool, IList<ResultsInfoTab> viewData) : base(pool, viewData)
        {
        }
        #region ResultScroll Factory
        public class Factory : Factory<IList<ResultsInfoTab>, ResultInfoScrollListBuilder>
        {

        }
        #endregion
    }
}
