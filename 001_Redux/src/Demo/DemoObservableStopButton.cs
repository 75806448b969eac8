/*
 * Dispatches a StopPingPong with the injected ping-pong state each time the attached button is
 * clicked, which ends the epic's interval and clears Pinging. The click subscription ends when
 * this object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using UniRx;

namespace Redux.Demo
{
    [RequireComponent(typeof(Button))]
    public class DemoObservableStopButton : MonoBehaviour
    {
        [Inject]
        private Store store;

        [Inject]
        private DemoObservableState state;

        private void Start()
        {
            var button = gameObject.GetComponent<Button>();
            button.OnClickAsObservable()
                .TakeUntilDestroy(this)
                .Subscribe(_ =>
                {
                    store.Dispatch(new DemoObservableState.StopPingPong(), state);
                });
        }
    }
}
