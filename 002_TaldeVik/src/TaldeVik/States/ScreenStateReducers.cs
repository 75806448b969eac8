/*
 * Each reducer copies an action's flag into the matching reactive property and returns the same
 * state object.
 */
using TaldeVik.States.ScreenActions;
using Redux;
using UniRx;

namespace TaldeVik.States
{
    public static class ScreenStateReducers
    {
        /// <summary>
        /// A UniRx ReactiveProperty does not notify again when set to its current value, so
        /// repeating an action with the same flag triggers no subscribers.
        /// </summary>
        public static ScreenState SetFullScreenReducer(ScreenState state, SetFullScreen action)
        {
            state.IsFullscreen.Value = action.IsFullscreen;
            return state;
        }

        public static ScreenState SetIsTransitioningReducer(ScreenState state, SetIsTransitioning action)
        {
            state.IsTransitioning.Value = action.IsTransitioning;
            return state;
        }

        public static ScreenState SetIsGyroLockedReducer(ScreenState state, SetIsGyroLocked action)
        {
            state.IsGyroLocked.Value = action.IsGyroLocked;
            return state;
        }
    }
}
