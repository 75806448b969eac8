/*
 * Redux action carrying the new controller-connected flag, which ControllerState's reducer copies
 * into its property.
 */
using Redux;

namespace TaldeVik.States.ControllerActions
{

    public class SetIsControllerConnected : Action
    {
        public bool IsControllerConnected;

        public SetIsControllerConnected(bool _isControllerConnected)
        {
            IsControllerConnected = _isControllerConnected;
        }
    }
}
