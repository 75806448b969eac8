/*
 * Keeps the on-screen keyboard's alpha/symbol toggle and the shared IsSymbols flag in two-way
 * sync. A click writes the flag, and a flag change made elsewhere moves the toggle. Both
 * subscriptions end when the object is destroyed.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TaldeVik.Keyboard
{
    public class AlphaSymbolToggleKey : MonoBehaviour
    {
        [Inject] private KeyboardState keyboard = null;

        private Toggle toggle;

        private void Start()
        {
            toggle = GetComponent<Toggle>();

            toggle.OnValueChangedAsObservable()
                  .Where(isOn => isOn != keyboard.IsSymbols.Value)
                  .TakeUntilDestroy(this)
                  .Subscribe(isOn =>
                  {
                      keyboard.IsSymbols.Value = isOn;
                  });

            // The inequality filters on both sides stop each update from echoing back and forth in
            // a loop.
            keyboard.IsSymbols.Where(isSymbols => isSymbols != toggle.isOn)
                              .TakeUntilDestroy(this)
                              .Subscribe(isSymbols =>
                              {
                                  toggle.isOn = isSymbols;
                                  toggle.onValueChanged.Invoke(isSymbols);
                              });
        }
    }

}
