/*
 * Actions dispatched to DataRoomState. SetResultList carries the full results list from DataRoom,
 * and SetMatchUrl carries the URL that a row click selects.
 */
using System.Collections.Generic;
using Data;
using Redux;

namespace TaldeVik.States
{
    namespace DataRoomUIActions
    {
        public class SetResultList : Action
        {
            public List<Results> resultsList;

            public SetResultList(List<Results> _resultsList)
            {
                resultsList = _resultsList;
            }
        }

        public class SetMatchUrl : Action
        {
            public string matchURL;

            public SetMatchUrl(string _matchURL)
            {
                matchURL = _matchURL;
            }
        }
    }
}
