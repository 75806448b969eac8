/*
 * Serializable table menu settings and tab list. When the JSON lacks anglesURL or
 * anglesRefreshRate, these fields keep their defaults of null and 30.
 */
using SolveTor;
using UnityEngine;

namespace TaldeVik
{
    [System.Serializable]
    public class TableMenuParams
    {
        public TabElements tabs;
        public string rankingURL;
        public string socialTabTutorialConfigurationURL;
        public bool socialTabRequireAuth;
        public string anglesURL = null;
        public float anglesRefreshRate = 30.0f;
        
    }


    [System.Serializable]
    public class Tab
    {
        public string id;
        public string name;
    }

    [System.Serializable]
    public class TabElements
    {
        public Tab[] elements;
    }
}
