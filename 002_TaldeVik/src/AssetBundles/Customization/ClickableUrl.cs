/*
 * Passes a clicked URL to every subscriber of the static OnClicked event, and does nothing if
 * there are none.
 */
using System;
using UnityEngine;

namespace AssetBundles.Customization
{
    public class ClickableUrl : MonoBehaviour
    {
        public static event Action<string> OnClicked;

        public void Click(string url)
        {
            if (OnClicked == null)
            {
                return;
            }

            OnClicked(url);
        }
    }
}
