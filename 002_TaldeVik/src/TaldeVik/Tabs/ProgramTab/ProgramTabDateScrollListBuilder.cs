/*
 * Specializes the generic scroll-list builder for program tab dates, taking date items from their
 * pool. The nested Factory receives the date list at runtime.
 */
using TaldeVik.UI;
using System.Collections.Generic;

namespace TaldeVik.Tabs.ProgramTab
{
    public class ProgramTabDateScrollListBuilder : DataScrollListBuilder<ProgramTabDateData>
    {
        public ProgramTabDateScrollListBuilder(ProgramTabDateItem.Pool pool, IList<ProgramTabDateData> viewData)
            : base(pool, viewData)
        { }

        public class Factory : Zenject.Factory<IList<ProgramTabDateData>, ProgramTabDateScrollListBuilder>
        { }
    }
}
