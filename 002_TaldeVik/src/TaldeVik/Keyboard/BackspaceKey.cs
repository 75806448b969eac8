/*
 * The keyboard's backspace key: fires the backspace signal each time this object's Button is
 * clicked, until the object is destroyed.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TaldeVik.Keyboard
{
    public class BackspaceKey : MonoBehaviour
    {
        [Inject]
        BackspacePressedSignal backspacePressed;

        private void Start()
        {
            GetComponent<Button>().OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
            {
                backspacePressed.Fire();
            });
        }
    }
}
