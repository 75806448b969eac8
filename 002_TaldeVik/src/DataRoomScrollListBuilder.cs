/*
 * Specialises the generic scroll-list builder for Results rows. Its factory takes the row list,
 * and Zenject supplies the ElementItem pool to the constructor.
 */
using System.Collections.Generic;
using TaldeVik.UI;
using Zenject;

public class DataRoomScrollListBuilder : DataScrollListBuilder<Results>
    {
        public DataRoomScrollListBuilder(ElementItem.Pool pool, IList<Results> viewData) : base(pool, viewData)
        {
        }

        public class Factory : Factory<IList<Results>, DataRoomScrollListBuilder>
        {
        }
    }
