/*
 * UI helpers of the stats views: fading canvas groups in or out over time (coroutines), and setting a
 * text only when it changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace TaldeVik.Utils
{
    public static class UnityUtils
    {
        private const float DefaultFadeTime = 0.5f;

        /// <summary>Fades all the panels in (show) or out together, over the default fade time.</summary>
        public static IEnumerator FadePanels(List<CanvasGroup> panels, bool show = false)
        {
            var fades = new List<IEnumerator>();
            foreach (var panel in panels)
            {
                fades.Add(FadePanel(panel, show, DefaultFadeTime, 1f, null));
            }

            var running = true;
            while (running)
            {
                running = false;
                foreach (var fade in fades)
                {
                    running |= fade.MoveNext();
                }

                if (running)
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Fades the panel to shownAlpha (show) or to 0 over duration seconds; a hidden panel takes no
        /// input. onDone runs at the end.
        /// </summary>
        public static IEnumerator FadePanel(CanvasGroup panel, bool show, float duration, float shownAlpha, Action onDone)
        {
            if (panel != null)
            {
                var from = panel.alpha;
                var to = show ? shownAlpha : 0f;
                var elapsed = 0f;
                while (elapsed < duration)
                {
                    panel.alpha = Mathf.Lerp(from, to, elapsed / duration);
                    yield return null;
                    elapsed += Time.deltaTime;
                }

                panel.alpha = to;
                panel.interactable = show;
                panel.blocksRaycasts = show;
            }

            if (onDone != null)
            {
                onDone();
            }
        }

        public static void SetUITextIfChanged(ref TextMeshProUGUI textField, string text)
        {
            if (textField != null && textField.text != text)
            {
                textField.text = text;
            }
        }
    }
}
