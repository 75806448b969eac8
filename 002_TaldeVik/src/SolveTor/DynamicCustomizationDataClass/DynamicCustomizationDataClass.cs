/*
 * Customization payload: DynamicCustomizationData holds several CustomizationData sets and names a
 * preferred one. Each set maps texture keys to URLs, and both lookups ignore case.
 */
using System;
using System.Linq;
using UnityEngine;

namespace SolveTor.DynamicCustomizationDataClass
{
    [Serializable]
    public class DynamicCustomizationData
    {
        public string program_id;
        public string preferred_customization_id;
        public CustomizationData[] customizations;

        public CustomizationData GetPreferredCustomizationData()
        {
            // Lowercases with the current culture and returns null when no id matches. It throws
            // if customizations, preferred_customization_id or a scanned id is null.
            return customizations.FirstOrDefault(c => c.id.ToLower().Equals(preferred_customization_id.ToLower()));
        }
    }

    [Serializable]
    public class CustomizationData
    {
        public string id;
        public CustomizationItemData[] textures;

        public CustomizationItemData GetCustomizationItemDataByKey(string key)
        {
            // Lowercases both sides with the invariant culture, so key "Logo" matches "LOGO"; the
            // first match wins, and the result is null when none matches.
            return textures.FirstOrDefault(data => data.key.ToLowerInvariant().Equals(key.ToLowerInvariant()));
        }
    }

    [Serializable]
    public class CustomizationItemData
    {
        public string key;
        public string url;
    }
}
