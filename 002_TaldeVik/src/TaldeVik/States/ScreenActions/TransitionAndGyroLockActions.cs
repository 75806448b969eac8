/*
 * SetIsTransitioning is a thunk that hides the fullscreen UI while a transition runs.
 * SetIsGyroLocked only carries a gyro lock flag.
 */
using Redux;
using Redux.Middlewares;

namespace TaldeVik.States.ScreenActions
{

	public class SetIsTransitioning : Action, IThunk<ScreenState>
	{
		public bool IsTransitioning;

		public void Execute(Store store, ScreenState state)
		{
			var fullscreenUIState = store.states.Find(st => st is FullscreenUIState) as FullscreenUIState;
			if (fullscreenUIState != null)
			{
				// Starting a transition forces IsShowing to false. Ending one leaves it unchanged,
				// so the UI is not shown again here.
				var newValue = fullscreenUIState.IsShowing.Value && !IsTransitioning;
				store.Dispatch(new TaldeVik.States.FullscreenUIActions.SetIsShowing(newValue), fullscreenUIState);
			}
		}
	}

	public class SetIsGyroLocked : Action
	{
		public bool IsGyroLocked;
	}
}
