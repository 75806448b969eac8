/*
 * A switch that activates or deactivates its cached ISwitchable children together, then raises
 * Activated or Deactivated so a board can react. As an ICommand, it can be run by a button.
 */
namespace TaldeVik
{
    using System;

    public class ToggleBroadcast : BasicSwitchComponent, IBroadcastSwitchEvents, ICommand
    {
        public event EventHandler Activated;
        public event EventHandler Deactivated;

        private ISwitchable[] _switchables;

        public override void Activate()
        {
            base.Activate();

            ActivateSwitchables();
            // Raised after the children are switched, so listeners see the final state.
            if (Activated != null)
            {
                Activated(this, EventArgs.Empty);
            }
        }

        public override void Deactivate()
        {
            base.Deactivate();

            DeactivateSwitchables();
            if (Deactivated != null)
            {
                Deactivated(this, EventArgs.Empty);
            }
        }

        private void Awake()
        {
            // The cached set can include this component, because it is an ISwitchable too.
            this.CacheChildren(out _switchables);
        }

        

        private void ActivateSwitchables()
        {
             foreach (ISwitchable switchable in _switchables)
            {
                // Skipping itself keeps Activate from calling back into itself.
                if(switchable != this)
                {
                    switchable.Activate();
                }
            }
        }

        private void DeactivateSwitchables()
        {
            foreach (ISwitchable switchable in _switchables)
            {
                if (switchable != this)
                {
                    switchable.Deactivate();
                }
            }
        }

        /// <summary>
        /// Execute only ever activates. Turning off comes from callers of Deactivate, such as a
        /// switch board.
        /// </summary>
        public void Execute()
        {
            Activate();
        }
    }
}
