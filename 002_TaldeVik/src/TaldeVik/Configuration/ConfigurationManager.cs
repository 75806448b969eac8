/*
 * Lazily loads the one BuildConfiguration asset from Resources/ActiveConfiguration and caches it
 * in a static field for every later caller.
 */
using UnityEngine;

namespace TaldeVik.Configuration
{
    public static class ConfigurationManager
    {
        private static BuildConfiguration _buildConfiguration;

        public static BuildConfiguration BuildConfiguration
        {
            get
            {
                // While loading fails the field stays null, so each access tries the load again
                // and logs again.
                if (_buildConfiguration == null)
                {
                    InitializeBuildConfiguration();
                }
                return _buildConfiguration;
            }
        }

        private static void InitializeBuildConfiguration()
        {

            var buildConfigurationFiles = Resources.LoadAll<BuildConfiguration>("ActiveConfiguration");
            if (buildConfigurationFiles != null)
            {
                // Zero assets and more than one asset both reach the error branch and leave the
                // field null. With zero, the logged message is the one about having more than one
                // file.
                if (buildConfigurationFiles.Length == 1)
                {
                    _buildConfiguration = buildConfigurationFiles[0];
                }
                else
                {
                    Debug.LogError("Do not put more than 1 (one) Build Configuration file in Resources/ActiveConfiguration");
                }
            }
            else
            {
                Debug.LogError("Please Apply a Preset from Window/ConfigurationSelector");
            }

        }
    }
}
