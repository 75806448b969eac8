/*
 * Scroll-list builder that shows clips using pooled clip items; its factory takes the clip list to
 * display.
 */
using System.Collections.Generic;
using TaldeVik.HighlightCenter;
using UnityEngine;
using Zenject;

namespace TaldeVik.UI
{
    public class HighlightCenterClipListBuilder : DataScrollListBuilder<Clip>
    {
        public class Factory : Factory<IList<Clip>, HighlightCenterClipListBuilder>
        {
        }

        public HighlightCenterClipListBuilder(HighlightCenterClipItem.Pool pool,
            IList<Clip> viewData)
            : base(pool, viewData)
        {
        }
    }
}
