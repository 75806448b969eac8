/*
 * Defines the actions for the fullscreen UI state: show or hide, selected button index, and
 * button-selected flag, each carrying one value for its reducer in FullscreenUIState. Hiding also
 * clears the button selection, because SetIsShowing's thunk step dispatches
 * SetButtonSelected(false) when isShowing is false.
 */
using Redux;
using Redux.Middlewares;
using UnityEngine;

namespace TaldeVik.States.FullscreenUIActions
{
    public class SetIsShowing : Action, IThunk<FullscreenUIState>
    {
        public bool isShowing;
        public SetIsShowing(bool _isShowing)
        {
            isShowing = _isShowing;
        }

        public void Execute(Store store, FullscreenUIState state)
        {
            if (!isShowing)
            {
                store.Dispatch(new SetButtonSelected(false), state);
            }
        }
    }

    public class SetSelectedButtonIndex : Action
    {
        public int selectedButtonIndex;
        public SetSelectedButtonIndex(int _selectedButtonIndex)
        {
            selectedButtonIndex = _selectedButtonIndex;
        }
    }

    public class SetButtonSelected : Action
    {
        public bool buttonSelected;
        public SetButtonSelected(bool _buttonSelected)
        {
            buttonSelected = _buttonSelected;
        }
    }
}
