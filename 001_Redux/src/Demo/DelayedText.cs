/*
 * Shows the shared Count in the attached UI Text and rewrites the label on every change. The
 * current value, 0 at first, appears as soon as it subscribes.
 */
using System;
using UnityEngine;
using Zenject;
using UniRx;
using UnityEngine.UI;

namespace Redux.Demo
{
    [RequireComponent(typeof(Text))]
    public class DelayedText : MonoBehaviour
    {
        [Inject]
        private DemoThunkState state;

        private void Start()
        {
            var text = gameObject.GetComponent<Text>();
            state.Count.TakeUntilDestroy(this)
                .Subscribe(count =>
                {
                    text.text = count.ToString();
                });
        }
    }
}
