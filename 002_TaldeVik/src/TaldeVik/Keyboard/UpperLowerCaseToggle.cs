/*
 * Keeps a UI Toggle and the injected keyboard's uppercase flag in step, in both directions.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Zenject;

namespace TaldeVik.Keyboard
{
  public class UpperLowerCaseToggle : MonoBehaviour
  {
    [Inject] private KeyboardState keyboard;

    private Toggle toggle;

    void Start ()
    {
      toggle = GetComponent<Toggle> ();

      toggle.OnValueChangedAsObservable ()
            .Where (isOn => isOn != keyboard.IsUppercase.Value)
            .TakeUntilDestroy (this)
            .Subscribe (isOn => { keyboard.IsUppercase.Value = isOn; });

      // Each side writes only when the two values differ, which stops the echo. For example,
      // IsUppercase becoming true sets the toggle and invokes its event, and the first Where then
      // sees both values true and drops it.
      keyboard.IsUppercase
              .Where (isUppercase => isUppercase != toggle.isOn)
              .TakeUntilDestroy (this)
              .Subscribe (isUpperCase =>
                          {
                            toggle.isOn = isUpperCase;
                            //Sadly this doesn't trigger the Value Changed event like you'd expect
                            toggle.onValueChanged.Invoke (isUpperCase);
                          });
    }
  }
}
