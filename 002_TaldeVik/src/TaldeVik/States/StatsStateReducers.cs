/*
 * Reducers for StatsState that copy an action's payload onto the existing state object and return
 * that same instance.
 */
using TaldeVik.States.StatsActions;
using Redux;
using UnityEngine;

namespace TaldeVik.States
{
    public static class StatsStateReducers
    {
        public static StatsState RefreshStatsReducer(StatsState state, RefreshStats action)
        {
            // Setting Value pushes the new list to StatsList subscribers such as the stat rows.
            state.StatsList.Value = action.StatsList;
            return state;
        }

        public static StatsState SetCurrentVersionReducer(StatsState state, SetCurrentVersion action)
        {
            state.currentVersion = action.Version;
            return state;
        }
    }
}
