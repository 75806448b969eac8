/*
 * A toggle tab, created through a Zenject factory, that reports its label to the Redux store
 * whenever its value changes.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using UniRx;

public class TableMenuTabButton : MonoBehaviour
{
    public Text text;
    public Image image;
    public Toggle button;
    public class Factory : Zenject.Factory<TableMenuTabButton> { }
    
    [Inject]
    private Redux.Store store;
    [Inject]
    private TaldeVik.States.TableMenuUIState tableMenuUIState;
    public Animator tabPanelAnimator;

    void Start()
    {
        button.onValueChanged.AddListener(SetActiveTab);
    }

    public void SetActiveTab(bool data)
    {
        // Sent on both switch-on and switch-off; the toggle value is ignored.
        store.Dispatch(new TaldeVik.States.TableMenuUIActions.SetActiveTab(this.text.text), this.tableMenuUIState);
    }
}
