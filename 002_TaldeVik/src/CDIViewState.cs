/*
 * Holds whether the content panel is open, starting closed. Any content-selected signal closes it,
 * and SetIsActive changes it otherwise.
 */
using TaldeVik.Discovery;
using UniRx;

public class CDIViewState
{
    private readonly BoolReactiveProperty isActive = new BoolReactiveProperty(false);
    public IReadOnlyReactiveProperty<bool> IsActive { get => isActive; }

    public CDIViewState(ContentSelectedSignal contentSelectedSignal)
    {
        contentSelectedSignal.AsObservable.Do(_ => SetIsActive(false)).Subscribe();
    }

    public void SetIsActive(bool isActive)
    {
        this.isActive.Value = isActive;
    }
}
