/*
 * Drives the toggle button that opens and closes the customization menu. Pointer enter and exit
 * set the animator's hover bool. A click saves the menu if it is open and then flips the shared
 * CustomizationState, and each state change fires the On or Off trigger. Parameter names are
 * hashed once in Awake, and every subscription ends on disable.
 */
using UnityEngine;
using UnityEngine.Events;
using UniRx;
using UniRx.Triggers;
using Zenject;
using TaldeVik.Multiplayer.Customization;
using UnityEngine.EventSystems;

public class CustomizationViewController : MonoBehaviour
{
    [SerializeField] CustomizationMenu customizationMenu;
    [SerializeField] Animator animator;
    [SerializeField] ObservableEventTrigger toggleTrigger;
    [SerializeField] string anim_offTrigger = "Off";
    [SerializeField] string anim_onTrigger = "On";
    [SerializeField] string anim_hoverBool = "Hovering";
    [Inject] CustomizationState state;

    int onHash;
    int offHash;
    int hoveringHash;

    private void Awake()
    {
        onHash = Animator.StringToHash(anim_onTrigger);
        offHash = Animator.StringToHash(anim_offTrigger);
        hoveringHash = Animator.StringToHash(anim_hoverBool);
    }

    private void OnEnable()
    {
        // initialize button callbacks
        toggleTrigger.OnPointerEnterAsObservable().TakeUntilDisable(this).Subscribe(_ =>
        {
            animator.SetBool(hoveringHash, true);
        });
        toggleTrigger.OnPointerExitAsObservable().TakeUntilDisable(this).Subscribe(_ =>
        {
            animator.SetBool(hoveringHash, false);
        });
        toggleTrigger.OnPointerClickAsObservable().TakeUntilDisable(this).Subscribe(_ =>
        {
            // Saving happens before the toggle, so closing through this button keeps the edits;
            // opening does not save because IsActive is still false.
            if (state.IsActive.Value) {
                customizationMenu.Save();
            }
            state.Toggle();
        });

        // initialize state observing callbacks
        state.IsActive.TakeUntilDisable(this).Subscribe((isActive) => {
            if (isActive) {
                animator.SetTrigger(onHash);
            } else {
                animator.SetTrigger(offHash);
            }
        });
    }
}
