/*
 * Runs a set of ICommand objects, gathered through CacheChildren in Awake, whenever the VRButton
 * on the same object invokes the Execute callback passed to its Init.
 */
using UnityEngine;

namespace TaldeVik
{
    [RequireComponent(typeof(VRButton))]
    public class SendCommandsToVRButton : MonoBehaviour
    {
        private VRButton _cachedVRButton;
        private ICommand[] _commands;

        private void Awake()
        {
            CacheItems();
            InitVRButton();
        }

        /// <summary>
        /// Commands run in array order, one after another.
        /// </summary>
        private void Execute()
        {
            // Run all the child commands
            foreach (ICommand command in _commands)
            {
                command.Execute();
            }
        }

        private void CacheItems()
        {
            this.CacheChildren(out _commands);
            _cachedVRButton = GetComponent<VRButton>();
        }

        private void InitVRButton()
        {
            // Without a VRButton no callback is registered, and the commands never run.
            if (_cachedVRButton == null)
            {
                return;
            }

            _cachedVRButton.Init(Execute);
        }
    }
}
