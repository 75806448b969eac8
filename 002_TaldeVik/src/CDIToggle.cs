/*
 * Binds a content-panel toggle to the shared CDI view state and drives its animator. Pointer enter
 * and exit set the hover bool. State changes set the toggle, fire its listeners and set the
 * pressed bool. Toggle changes write back into the state, so the two stay in step.
 */
using UnityEngine;
using Zenject;
using UnityEngine.UI;
using UniRx.Triggers;
using UniRx;

public class CDIToggle : MonoBehaviour
{
    [SerializeField] private string hoverTrigger = "Highlighted";
    [SerializeField] private string pressedTrigger = "IsPressed";
    [SerializeField] private Toggle toggle;
    [SerializeField] private Animator animator;

    [Inject] private CDIViewState cdiViewState;

    private int hoverTriggerHash;
    private int pressedTriggerHash;

    void Awake()
    {
        // The hashes are computed once here, so each animator call avoids a string lookup.
        hoverTriggerHash = Animator.StringToHash(hoverTrigger);
        pressedTriggerHash = Animator.StringToHash(pressedTrigger);
    }

    void OnEnable()
    {
        toggle.OnPointerEnterAsObservable()
              .TakeUntilDisable(this)
              .Do(unit => {
                  animator.SetBool(hoverTriggerHash, true);
              })
              .Subscribe();

        toggle.OnPointerExitAsObservable()
              .TakeUntilDisable(this)
              .Subscribe(_ =>
              {
                  animator.SetBool(hoverTriggerHash, false);
              });

        // A UniRx reactive property emits its current value on subscribe, so the toggle and
        // animator match the state as soon as the object is enabled.
        cdiViewState.IsActive.TakeUntilDisable(this)
                             .Subscribe(isActive =>
                             {
                                 toggle.isOn = isActive;
                                 toggle.onValueChanged.Invoke(isActive);
                                 Show(isActive);
                             });

        toggle.onValueChanged.AsObservable()
              .TakeUntilDisable(this)
              .Subscribe(isOn =>
        {
            cdiViewState.SetIsActive(isOn);
        });
    }

    public void Show(bool show)
    {
        animator.SetBool(pressedTriggerHash, show);
    }
}
