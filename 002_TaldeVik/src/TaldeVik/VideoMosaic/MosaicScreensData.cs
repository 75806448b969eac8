/*
 * Asset that lists screen setup prefabs. GetScreenSetup returns the first one whose screen count
 * is the active-quad count plus one for the hero, e.g. 3 active quads select a 4-screen setup, or
 * null when none matches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TaldeVik.VideoMosaic
{
    [CreateAssetMenu(menuName = "Mosaic/ScreenSetupData")]
    public class MosaicScreensData : ScriptableObject
    {
        public List<MosaicScreenSetup> screenSetups;

        public MosaicScreenSetup GetScreenSetup(int count)
        {
            return screenSetups.Find(m => m.screens.Count == count + 1);
        }
    }

    [System.Serializable]
    public class MosaicScreen
    {
        public MeshRenderer renderer;
        public int id;
        public MosaicScreenType screenType;
    }
}
