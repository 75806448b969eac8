/*
 * Holds the one shared list that every CustomizationItem joins while it exists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AssetBundleDynamicCustomization
{
    public static class CustomizationManager
    {
        private static List<CustomizationItem> customizationItemList;

        public static List<CustomizationItem> CustomizationItemList
        {
            get
            {
                // The list is created on first access, so it is never null for callers.
                if (customizationItemList == null)
                {
                    customizationItemList = new List<CustomizationItem>();
                }

                return customizationItemList;
            }
        }

    }
}
