/*
 * Each reducer writes into the reactive properties of the state it is given and returns that same
 * instance. The state object is never replaced, so subscribers of a property are notified when its
 * Value is assigned.
 */
using System.Linq;
using TaldeVik.ApplicationActions;
using UnityEngine;

namespace TaldeVik
{
    public static class ApplicationStateReducers
    {
        public static ApplicationState SetApplicationSettings(ApplicationState state, UpdateApplicationSettings action)
        {
            state.Settings.Value = action.Settings;
            return state;
        }

        public static ApplicationState SetMinVersionReducer(ApplicationState state, SetMinVersion action)
        {

            state.MinVersion = action.Version;
            return state;
        }

        public static ApplicationState SetApplicationLoading(ApplicationState state, UpdateLoadingState action)
        {
            state.IsLoading.Value = action.Loading;
            return state;
        }

        public static ApplicationState SetApplicationPlatform(ApplicationState state, SetPlatform action)
        {
            state.Platform.Value = action.Platform;
            return state;
        }

        public static ApplicationState SetInAGameReducer(ApplicationState state, SetInAGame action)
        {
            state.InAGame.Value = action.InGame;
            return state;
        }

        public static ApplicationState SetMainMenuDatabase(ApplicationState state, UpdateMainMenuDatabase action)
        {
            state.MainMenuDatabase.Value = action.MainMenuDatabase;
            return state;
        }

        public static ApplicationState AddMainMenuGameReducer(ApplicationState state, AddMainMenuGame action)
        {
            // Mutates the existing dictionary without reassigning Value, so MainMenuDatabase
            // subscribers get no notification. It needs UpdateMainMenuDatabase to have run first,
            // because Value is otherwise null.
            var updatedDict = state.MainMenuDatabase.Value;
            // Removing first turns the Add below into a replace, since Add throws on an existing
            // key.
            if (updatedDict.ContainsKey(action.Key))
            {
                updatedDict.Remove(action.Key);
            }

            updatedDict.Add(action.Key, action.Game);
            
            return state;
        }
        
        public static ApplicationState SetPovListReducer(ApplicationState state, SetPovList action)
        {
            // A null Povs array becomes a null list instead of throwing.
            state.PovList.Value = action.Povs?.ToList();
            return state;
        }
        
        public static ApplicationState SetCurrentGameReducer(ApplicationState state, SetCurrentGame action)
        {
            state.CurrentGame.Value = action.CurrentGame;
            // InAGame is derived from the game: any non-null game sets it true, and null sets it
            // false.
            state.InAGame.Value = action.CurrentGame != null;
            return state;
        }
    }
}
