/*
 * Shows the error panel whenever the state's message is anything but the 'None' sentinel, copying
 * the message into the panel's text, and hides it otherwise.
 */
using System;
using UnityEngine;
using Zenject;
using TaldeVik.HighlightCenter.State;
using UniRx;
using TMPro;
using SRF;
using UnityEngine.Networking;

namespace TaldeVik.HighlightCenter {
    public class HighlightCenterErrorMessage : MonoBehaviour {

        [Inject] HighlightCenterState highlightCenterState;

        void Start()
        {

            this.highlightCenterState.ErrorMessage.Subscribe(message =>
            {
                SetActiveWithErrorMessage(!message.Equals(HighlightCenter.ErrorMessages.errorMessageNone), message);
            });
        }

        public void SetActiveWithErrorMessage(bool isActive,string message)
        {

            this.gameObject.SetActive(isActive);
            Debug.Log(message);
            // Passing true finds the text component even on inactive children.
            this.gameObject.GetComponentInChildren<TextMeshProUGUI>(true).text = message;
        }
    }
}
