/*
 * Reducers write the action's value into the existing state's reactive property and return the
 * same instance, so subscribers to that property are notified without replacing the state object.
 */
using TaldeVik.States.TableMenuUIActions;
using UnityEngine;

namespace TaldeVik.States
{
    public static class TableMenuUIReducers
    {
        public static TableMenuUIState SetIsTableActiveReducer(TableMenuUIState state, SetIsTableActive action)
        {
            state.IsTableActive.Value = action.IsTableActive;
            return state;
        }
        
        public static TableMenuUIState SetActiveTabReducer(TableMenuUIState state, SetActiveTab action)
        {
            state.ActiveTab.Value = action.ActiveTab;
            return state;
        }
    }
}
