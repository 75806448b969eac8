/*
 * Holds the screen flags as reactive properties and registers the reducers and the epic that
 * update them. Reducers change the properties in place and return the same instance, so
 * subscribers see each change at once. SetIsFullscreenWithTimer gets an empty reducer; its whole
 * effect comes from the epic, which turns it into SetIsTransitioning and SetFullScreen actions.
 */
using System;
using System.Collections.Generic;
using TaldeVik.States.ScreenActions;
using Redux;
using Redux.Middlewares;
using UniRx;

namespace TaldeVik.States
{
    public class ScreenState : EpicState<ScreenState>, IEpicState
    {
        public static readonly TimeSpan TransitionTime = new TimeSpan(0, 0, 1);
        public bool autoExitedFullScreen = false;

        public BoolReactiveProperty IsFullscreen = new BoolReactiveProperty();
        public BoolReactiveProperty IsTransitioning = new BoolReactiveProperty();
        public BoolReactiveProperty IsGyroLocked = new BoolReactiveProperty();

        protected override List<IReducer<ScreenState>> GetReducers()
        {
            // Each reducer is bound to one action type; the empty one leaves state as it is and
            // lets SetFullScreenEpic handle the timed request.
            return new List<IReducer<ScreenState>>()
            {
                ReducerUtils<ScreenState>.GenerateReducer<SetFullScreen>(ScreenStateReducers.SetFullScreenReducer),
                ReducerUtils<ScreenState>.GenerateReducer<SetIsTransitioning>(ScreenStateReducers.SetIsTransitioningReducer),
                ReducerUtils<ScreenState>.GenerateEmptyReducer<SetIsFullscreenWithTimer>(),
                ReducerUtils<ScreenState>.GenerateReducer<SetIsGyroLocked>(ScreenStateReducers.SetIsGyroLockedReducer)
            };
        }

        protected override List<Epic<ScreenState>> GetEpics()
        {
            return new List<Epic<ScreenState>>()
            {
                ScreenStateEpics.SetFullScreenEpic
            };
        }

        /// <summary>
        /// Disposes the base state, then the three properties this class creates.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            IsFullscreen.Dispose();
            IsTransitioning.Dispose();
            IsGyroLocked.Dispose();
        }
    }
}
