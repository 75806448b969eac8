/*
 * Holds fullscreen UI flags as UniRx reactive properties and maps each action type to a reducer
 * that writes the action's value into one property. Reducers change the existing properties in
 * place and return the same state object, so views subscribed to a property see each new value
 * without resubscribing.
 */
using Redux;
using System.Collections.Generic;
using TaldeVik.States.FullscreenUIActions;
using UniRx;

namespace TaldeVik.States
{
    public class FullscreenUIState : Redux.State<FullscreenUIState>
    {
        public BoolReactiveProperty IsShowing = new BoolReactiveProperty(false);
        /// <summary>
        /// Written by SetSelectedButtonIndex; starts at 0.
        /// </summary>
        public IntReactiveProperty SelectedIconIndex = new IntReactiveProperty();
        public BoolReactiveProperty PlayerIconSelected = new BoolReactiveProperty(false);

        /// <summary>
        /// Disposes each property, ending its subscriptions, before the base state's own cleanup.
        /// </summary>
        public override void Dispose()
        {
            IsShowing.Dispose();
            SelectedIconIndex.Dispose();
            PlayerIconSelected.Dispose();
            base.Dispose();
        }

        protected override List<IReducer<FullscreenUIState>> GetReducers()
        {
            List<IReducer<FullscreenUIState>> listOfReducers = new List<IReducer<FullscreenUIState>>();

            listOfReducers.Add(ReducerUtils<FullscreenUIState>.GenerateReducer<SetIsShowing>(FullscreenUIStateReducers.SetIsShowingReducer));
            listOfReducers.Add(ReducerUtils<FullscreenUIState>.GenerateReducer<SetSelectedButtonIndex>(FullscreenUIStateReducers.SetSelectedButtonIndexReducer));
            listOfReducers.Add(ReducerUtils<FullscreenUIState>.GenerateReducer<SetButtonSelected>(FullscreenUIStateReducers.SetButtonSelectedReducer));

            return listOfReducers;
        }
    }

    public static class FullscreenUIStateReducers
    {
        /// <summary>
        /// Setting a ReactiveProperty to the value it already holds publishes nothing, so
        /// SetIsShowing(false) while IsShowing is false notifies no subscriber.
        /// </summary>
        public static FullscreenUIState SetIsShowingReducer(FullscreenUIState state, SetIsShowing action)
        {
            state.IsShowing.Value = action.isShowing;
            return state;
        }

        public static FullscreenUIState SetSelectedButtonIndexReducer(FullscreenUIState state, SetSelectedButtonIndex action)
        {
            state.SelectedIconIndex.Value = action.selectedButtonIndex;
            return state;
        }

        public static FullscreenUIState SetButtonSelectedReducer(FullscreenUIState state, SetButtonSelected action)
        {
            state.PlayerIconSelected.Value = action.buttonSelected;
            return state;
        }
    }
}
