/*
 * Component on a mosaic screen prefab that lists its screens and marks one, by heroId, as the
 * hero. It turns screen clicks into callbacks: OnScreenClick first lets the playback manager
 * switch the hero feed, then records the selection and asks for the matching audio. The hero and
 * non-hero lookups are cached on first use.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TaldeVik.VideoMosaic
{
    public class MosaicScreenSetup : MonoBehaviour
    {
        public List<MosaicScreen> screens;

        public string id;
        public int heroId;

        public System.Action<int> OnScreenClickCallback;
        public System.Action<int> OnAudioSwitchCallback;
        public System.Action OnScreenPlaying;

        public int currentScreenId;

        List<MosaicScreen> nonHeroScreens;
        MosaicScreen heroScreen;

        /// <summary>
        /// Computed once; later changes to screens or heroId are not reflected.
        /// </summary>
        public List<MosaicScreen> NonHeroScreens
        {
            get
            {
                if (nonHeroScreens == null)
                    nonHeroScreens = screens.FindAll(x => x.id != this.heroId);

                return nonHeroScreens;
            }
        }

        /// <summary>
        /// A found hero is cached; while no screen matches heroId, the search repeats on each
        /// access.
        /// </summary>
        public MosaicScreen HeroScreen
        {
            get
            {
                if (heroScreen == null)
                    heroScreen = screens.Find(x => x.id == this.heroId);

                return heroScreen;
            }
        }

        public void Discard()
        {
            Destroy(this.gameObject);
        }

        public void ScreenStartedPlaying()
        {
            if(OnScreenPlaying != null)
            {
                OnScreenPlaying();
            }
        }

        /// <summary>
        /// The click callback runs before currentScreenId changes, and the audio callback runs
        /// after it.
        /// </summary>
        public void OnScreenClick(int i)
        {
            if (OnScreenClickCallback != null)
            {
                OnScreenClickCallback(i);
            }
            currentScreenId = i;
            if(OnAudioSwitchCallback != null)
            {
                OnAudioSwitchCallback(i);
            }
        }
    }
}
