/*
 * Sends a single space character through the injected key-pressed signal each time this object's
 * Button is clicked, until the object is destroyed.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TaldeVik.Keyboard
{
    public class Spacebar : MonoBehaviour
    {
        [Inject]
        KeyPressedSignal keyPressed;

        Button button;

        private const string Space = " ";

        private void Start()
        {
            // The Button must be on the same GameObject.
            button = GetComponent<Button>();
            button.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
            {
                keyPressed.Fire(Space);
            });
        }
    }
}
