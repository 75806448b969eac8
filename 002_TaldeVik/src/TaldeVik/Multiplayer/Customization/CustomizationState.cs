/*
 * Holds whether the customization menu is open as one shared reactive flag, readable by all
 * subscribers and changed by setting or toggling.
 */
using UniRx;

namespace TaldeVik.Multiplayer.Customization
{
    public class CustomizationState
    {
        BoolReactiveProperty isActive = new BoolReactiveProperty(false);
        public IReadOnlyReactiveProperty<bool> IsActive => isActive;

        public void SetActive(bool isActive) {
            this.isActive.Value = isActive;
        }

        public void Toggle() {
            isActive.Value = !isActive.Value;
        }
    }
}
