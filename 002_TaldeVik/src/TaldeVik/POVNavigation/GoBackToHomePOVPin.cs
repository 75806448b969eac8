/*
 * Shows a button that loads the current content's home point of view. The home view is the first
 * content video whose id contains "home", in any case. If no video matches, or there is no current
 * content, the root object is hidden and no listener is added.
 */
using System.Linq;
using TaldeVik.Data.Repositories;
using TaldeVik.Environment;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TaldeVik.POVNavigation
{
    public class GoBackToHomePOVPin : MonoBehaviour
    {
        private const string homeAddress = "home";
        [SerializeField] private Button _vrButton = null;
        [SerializeField] private GameObject root = null;

        [Inject] private EnvironmentProvider environmentProvider;

        private void Start()
        {
            var povId = GetHomePov();
            root.SetActive(true);
            if (povId != null)
            {
                // The lambda captures the id found at Start, so content that changes later does
                // not update this button.
                this._vrButton.onClick.AddListener(() =>
                {
                    environmentProvider.LoadContentVideo(povId);
                });
            }
            else
            {
                root.SetActive(false);
            }
        }

        public string GetHomePov()
        {
            string routingId = null;
            if (this.environmentProvider.CurrentContent != null)
            {
                var currentContent = this.environmentProvider.CurrentContent.Value;
                // The test is a lowercase substring match, so "Home_Main" and "stadiumHOME" both
                // match. The first match in ContentVideos order wins.
                var homePov = currentContent.ContentVideos.FirstOrDefault(pov => pov.VideoId.ToLower().Contains(homeAddress));
                if (homePov != null)
                {
                    routingId = homePov.VideoId;
                }
                else
                {
                    Debug.LogError("No Home Setup in this game.");
                }
            }

            // Returns null both when no video matched and when there is no current content. Only
            // the first case logs an error.
            return routingId;
        }
    }
}
