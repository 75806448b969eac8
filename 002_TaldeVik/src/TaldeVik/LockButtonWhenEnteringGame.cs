/*
 * Locks the VRButton on the same object while the main menu is entering a game, and unlocks it
 * when the VOD menu is activated. Awake checks IsEnteringGame, so a button created during entry
 * starts locked. Both static subscriptions are removed in OnDestroy.
 */
using TaldeVik;
using UnityEngine;

namespace TaldeVik
{
    public class LockButtonWhenEnteringGame : MonoBehaviour
    {
        private VRButton _attachedButton;
        void Awake()
        {
            _attachedButton = GetComponent<VRButton>();
            if (MainMenuViewController.IsEnteringGame)
            {
                LockButton();
            }

            MainMenuViewController.EnteringGame += OnEnteringGame;
            MainMenuManager.MainMenuActivated += OnMainMenuReActivated;
        }

        void OnEnteringGame()
        {
            LockButton();
        }

        private void OnMainMenuReActivated(MainMenuManager.MenuObject.MenuName name)
        {
            if (name == MainMenuManager.MenuObject.MenuName.VOD)
            {
                Unlock();
            }
        }

        void LockButton()
        {
            // Without a VRButton on this object, locking and unlocking do nothing.
            if (_attachedButton == null)
            {
                return;
            }

            _attachedButton.SetIsLocked( true );
        }

        void Unlock()
        {
            if (_attachedButton == null)
            {
                return;
            }

            _attachedButton.SetIsLocked( false );
        }

        void OnDestroy()
        {
            MainMenuViewController.EnteringGame -= OnEnteringGame;
            MainMenuManager.MainMenuActivated -= OnMainMenuReActivated;
        }
    }
}
