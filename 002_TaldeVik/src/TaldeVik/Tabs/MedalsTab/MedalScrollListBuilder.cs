/*
 * A scroll list builder for MedalsData that hands a pool of list elements and the data to its
 * base; its Factory lets Zenject build one from a data list.
 */
using System.Collections.Generic;
using TaldeVik.UI;
using UnityEngine;
using Zenject;

namespace TaldeVik.Tabs.MedalsTab
{

    public class MedalScrollListBuilder : DataScrollListBuilder<MedalsData>
    {
        public MedalScrollListBuilder(MedalsTabListElement.Pool pool, IList<MedalsData> viewData) : base(pool,
            viewData)
        {
        }

        public new class Factory : Factory<IList<MedalsData>, MedalScrollListBuilder>
        {
        }
    }
}
