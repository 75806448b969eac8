/*
 * Mirrors the shared Text property into the attached UI Text. The current value arrives as soon as
 * it subscribes, so the label is emptied at Start.
 */
using UnityEngine;
using Zenject;
using UniRx;
using UnityEngine.UI;

namespace Redux.Demo
{
    [RequireComponent(typeof(Text))]
    public class DemoObservableText : MonoBehaviour
    {
        [Inject]
        private DemoObservableState state;

        private void Start()
        {
            var text = gameObject.GetComponent<Text>();

            state.Text.TakeUntilDestroy(this)
                .Subscribe(t => text.text = t);
        }
    }
}
