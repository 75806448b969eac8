/*
 * The keyboard's enter key: fires the enter signal each time this object's Button is clicked,
 * until the object is destroyed.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TaldeVik.Keyboard
{
    public class EnterKey : MonoBehaviour
    {
        [Inject]
        EnterKeyPressedSignal enterKeyPressed;

        private void Start()
        {
            GetComponent<Button>().OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
            {
                enterKeyPressed.Fire();
            });
        }
    }
}
