/*
 * Scroll-list builder that shows a category list using items from the category item pool; its
 * factory takes the category list.
 */
using System.Collections.Generic;
using TaldeVik.HighlightCenter;
using UnityEngine;
using Zenject;

namespace TaldeVik.UI
{
    public class HighlightCenterCategoryListBuilder : DataScrollListBuilder<Category>
    {
        public class Factory : Factory<IList<Category>, HighlightCenterCategoryListBuilder>
        {
        }

        public HighlightCenterCategoryListBuilder(HighlightCenterCatagoryItem.Pool pool,
            IList<Category> viewData)
            : base(pool, viewData)
        {
        }
    }
}
