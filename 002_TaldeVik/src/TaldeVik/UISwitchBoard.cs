/*
 * Makes the IBroadcastSwitchEvents below this object mutually exclusive. When one raises
 * Activated, every other one is deactivated, so at most one stays on.
 */
namespace TaldeVik
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class UISwitchBoard : MonoBehaviour
    {
        private IBroadcastSwitchEvents[] _switchables;


        [Tooltip("Deactivates all child swichables on Start()")]
        [SerializeField] private bool _forceDeactivateOnStart;

        private void Start()
        {
            CacheSwitchables();

            if(_forceDeactivateOnStart)
            {
                // With exclude left null, no member is skipped.
                DeactivateAll();
            }
        }

        /// <summary>
        /// Members are collected once in Start, so ones added later are neither subscribed nor
        /// deactivated. GetComponentsInChildren also includes this object's own components.
        /// </summary>
        private void CacheSwitchables()
        {
            List<IBroadcastSwitchEvents> list = new List<IBroadcastSwitchEvents>();
            foreach (IBroadcastSwitchEvents switchable in GetComponentsInChildren<IBroadcastSwitchEvents>())
            {
                list.Add(switchable);
                switchable.Activated += OnSwitchActivated;
            }

            _switchables = list.ToArray();
        }

        /// <summary>
        /// The sender is the switch that activated, and it is skipped by reference. Only Activated
        /// is handled, so the Deactivate calls this triggers do not loop back.
        /// </summary>
        private void OnSwitchActivated(object sender, EventArgs e)
        {
            DeactivateAll((ISwitchable)sender);
        }

        private void DeactivateAll(ISwitchable exclude = null)
        {
            foreach (IBroadcastSwitchEvents switchable in _switchables)
            {
                if (switchable != exclude)
                {
                    switchable.Deactivate();
                }
            }
        }
    }
}
