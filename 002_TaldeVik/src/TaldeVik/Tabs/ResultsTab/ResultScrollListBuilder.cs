/*
 * Connects the ResultElementItem pool to a list of paired category rows through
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
    public class ResultScrollListBuilder : DataScrollListBuilder<Results.ResultsTabHolder>
    {
        public ResultScrollListBuilder(ResultElementItem.Pool pool, IList<Results.ResultsTabHolder> viewData) : base(pool, viewData)
        {
        }
        #region ResultScroll Factory
        public class Factory : Factory<IList<Results.ResultsTabHolder>, ResultScrollListBuilder>
        {

        }
        #endregion
    }
}
