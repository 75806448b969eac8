/*
 * Sends a DelayedIncrementCount to the store, with the injected thunk state, on every click of the
 * attached button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using UniRx;

namespace Redux.Demo
{
    [RequireComponent(typeof(Button))]
    public class DelayedButton : MonoBehaviour
    {
        [Inject]
        private Store store;

        [Inject]
        private DemoThunkState localState;

        private void Start()
        {
            gameObject.GetComponent<Button>().OnClickAsObservable()
                .TakeUntilDestroy(this)
                .Subscribe(_ =>
                {
                    // The argument 2f is the delay in seconds. Each click starts its own timer, so
                    // three quick clicks add three to Count about two seconds later.
                    store.Dispatch(new DemoThunkState.DelayedIncrementCount(2f), localState);
                });
        }
    }
}
