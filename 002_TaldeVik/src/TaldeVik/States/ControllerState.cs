/*
 * Redux state holding a reactive controller-connected flag that starts false. Its single reducer
 * writes that flag from a SetIsControllerConnected action.
 */
using System.Collections.Generic;
using TaldeVik.States.ControllerActions;
using Redux;
using UniRx;

namespace TaldeVik.States
{
    public class ControllerState : Redux.State<ControllerState>
    {
        public BoolReactiveProperty IsControllerConnected = new BoolReactiveProperty(false);

        public override void Dispose()
        {
            // Disposing the property completes it for its subscribers before the base state is
            // disposed.
            IsControllerConnected.Dispose();
            base.Dispose();
        }

        protected override List<IReducer<ControllerState>> GetReducers()
        {
            return new List<IReducer<ControllerState>>()
            {
                ReducerUtils<ControllerState>.GenerateReducer<SetIsControllerConnected>(ControllerStateReducers.SetIsControllerConnectedReducer),
            };
        }
    }

    public static class ControllerStateReducers
    {
        public static ControllerState SetIsControllerConnectedReducer(ControllerState state,
            SetIsControllerConnected action)
        {
            // Changes the existing state and returns it, so property subscribers see the change.
            // Assigning an equal value does not notify them.
            state.IsControllerConnected.Value = action.IsControllerConnected;
            return state;
        }
    }
}
