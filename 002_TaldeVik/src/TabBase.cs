/*
 * Base tab component that holds the label and icon for its tab button, plus a factory that creates
 * tabs from a string argument.
 */
using System;
using LorraRex;
using UnityEngine;
using Zenject;

public class TabBase : Coroutiner
{
    [Serializable]
    public class TabButtonData
    {
        [LocStringComment("The label used on a tab button")]
        public LocString locText;
        public Sprite buttonIcon;
    }

    [SerializeField]
    public TabButtonData tabButtonData;

    public class Factory : Factory<string, TabBase>
    {
    }
}
