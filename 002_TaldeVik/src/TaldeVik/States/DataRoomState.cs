/*
 * Redux-style state for the data room, holding the reactive results list and the selected match
 * URL. Its two reducers write dispatched values into the same state instance and return it, so
 * subscribers to the properties react at once.
 */
using System.Collections.Generic;
using Data;
using TaldeVik.States.DataRoomUIActions;
using Redux;
using UniRx;

namespace TaldeVik.States
{
    public class DataRoomState : State<DataRoomState>
    {
        public ReactiveProperty<List<Results>> resultsList = new ReactiveProperty<List<Results>>();

        public StringReactiveProperty matchURL = new StringReactiveProperty();

        protected override List<IReducer<DataRoomState>> GetReducers()
        {
            return new List<IReducer<DataRoomState>>()
            {
                ReducerUtils<DataRoomState>.GenerateReducer(new ActionReducer<DataRoomState, SetResultList>(
                    DataRoomStateReducers.SetResultListReducer)),
                ReducerUtils<DataRoomState>.GenerateReducer(new ActionReducer<DataRoomState, SetMatchUrl>(
                    DataRoomStateReducers.SetMatchUrlReducer))
            };
        }
    }

    public static class DataRoomStateReducers
    {
        public static DataRoomState SetMatchUrlReducer(DataRoomState state, SetMatchUrl action)
        {
            state.matchURL.Value = action.matchURL;
            return state;
        }

        public static DataRoomState SetResultListReducer(DataRoomState state, SetResultList action)
        {
            state.resultsList.Value = action.resultsList;
            // A non-empty list also selects its first match, so the detail panel loads it, while
            // an empty list keeps the previous URL. The list notifies before matchURL changes.
            if (action.resultsList.Count != 0)
            {
                state.matchURL.Value = action.resultsList[0].matchURL;
            }

            return state;
        }
    }
}
