/*
 * Pairs a button's root GameObject with its HoverDetector; [Serializable] lets Unity save both
 * fields in each list entry.
 */
using System;
using UnityEngine;

/// Struct associating UI elements to buttons. Lists let you drag and drop
/// values from the inspector without scripting, which is why we don't use
/// a dictionary.
[Serializable]
public struct ScrollButton {
    public GameObject rootObject;
    public HoverDetector hoverDetector;
}
