/*
 * Keeps ControllerState.IsControllerConnected in step with the hardware. It dispatches the current
 * status once when constructed. After that it compares the polled status with the stored value
 * each frame and dispatches SetIsControllerConnected only when they differ. The per-frame
 * subscription is held in a CompositeDisposable that Dispose releases.
 */
using System;
using TaldeVik.States;
using TaldeVik.States.ControllerActions;
using Redux;
using UniRx;
using Zenject;

public class ControllerManager : IDisposable
{
    private CompositeDisposable disposables;

    private Store store;
    private ControllerState controllerState;

    public ControllerManager(Store store, ControllerState controllerState)
    {
        disposables = new CompositeDisposable();

        this.store = store;
        this.controllerState = controllerState;

        CheckControllerStatusAtStart();

        Observable.EveryUpdate()
            .Subscribe(_ => ControllerStatusCheck())
            .AddTo(disposables);
    }

    private void ControllerStatusCheck()
    {
        var actualControllerStatus = GetCurrentControllerStatus();

        // Dispatching only on a change keeps the store from being written every frame.
        if (controllerState.IsControllerConnected.Value != actualControllerStatus)
        {
            SetIsControllerConnected(actualControllerStatus);
        }
    }


    private void CheckControllerStatusAtStart()
    {
        SetIsControllerConnected(GetCurrentControllerStatus());
    }


    private void SetIsControllerConnected(bool isConnected)
    {
        store.Dispatch(new SetIsControllerConnected(isConnected), controllerState);
    }

    private bool GetCurrentControllerStatus()
    {
        // Counts as connected when either tracked remote is connected through OVRInput or the Gvr
        // controller reports Connected.
        var controllerStatus = OVRInput.IsControllerConnected(OVRInput.Controller.RTrackedRemote) ||
                               OVRInput.IsControllerConnected(OVRInput.Controller.LTrackedRemote) ||
                               GvrControllerInput.State == GvrConnectionState.Connected;
        return controllerStatus;
    }

	public void Dispose()
	{
		disposables.Dispose();
	}
}
