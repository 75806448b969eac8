/*
 * A switch that turns a list of GameObjects on and off, and passes control to any ISwitchable
 * components on each object.
 */
namespace TaldeVik
{
    using UnityEngine;
    using UnityEngine.UI;

    public class SwitchObjects : BasicSwitchComponent, ISwitchable
    {
        [SerializeField]
        [Tooltip("The objects that will be turned on and off. Have your object attach a component which implments ISwitchable is you want to specify its Activate and Deactivate behavior.")]
        private GameObject[] _switchables;

        public override void Activate()
        {
            base.Activate();

            // Each object is enabled before its ISwitchable components are activated, so those
            // components start from an active object. Every ISwitchable on the object is called,
            // not only the first one found.
            foreach (GameObject obj in _switchables)
            {
                obj.gameObject.SetActive(true);

                // Check if GO has ISwitchable
                ISwitchable switchable = obj.GetComponent<ISwitchable>();
                if (switchable != null)
                {
                    foreach (ISwitchable component in obj.GetComponents<ISwitchable>())
                    {
                        component.Activate();
                    }
                }
            }
        }

        public override void Deactivate()
        {
            base.Deactivate();

            // Deactivation is not symmetric. An object that has ISwitchable components is left
            // active and only told to Deactivate, so those components decide whether to hide it.
            // Objects without one are simply disabled.
            foreach (GameObject obj in _switchables)
            {

                // Check if GO has ISwitchable
                ISwitchable switchable = obj.GetComponent<ISwitchable>();
                if (switchable != null)
                {
                    foreach (ISwitchable component in obj.GetComponents<ISwitchable>())
                    {
                        component.Deactivate();
                    }
                }
                else
                {
                    obj.SetActive(false);
                }
            }
        }
    }
}
