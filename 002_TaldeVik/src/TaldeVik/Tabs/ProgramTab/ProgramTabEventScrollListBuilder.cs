/*
 * Specializes the generic scroll-list builder for program events, taking event rows from their
 * pool. The nested Factory receives the event list at runtime.
 */
using TaldeVik.UI;
using System.Collections.Generic;

namespace TaldeVik.Tabs.ProgramTab
{
    public class ProgramTabEventScrollListBuilder : DataScrollListBuilder<ProgramTabEventData>
    {
        public ProgramTabEventScrollListBuilder(ProgramTabEventItem.Pool pool, IList<ProgramTabEventData> viewData)
            : base(pool, viewData)
        { }

        public class Factory : Zenject.Factory<IList<ProgramTabEventData>, ProgramTabEventScrollListBuilder>
        { }
    }
}
