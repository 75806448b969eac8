/*
 * Fills one row of a virtualized replay list from a replay data item: thumbnail, caption, duration
 * badge, an optional tag from a keyword, and a highlight for the active item. Activate wires the
 * row's button to the item's callbacks and starts a per-frame coroutine that turns the highlight
 * off once the item stops being active.
 */
using TaldeVik.Core;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ListItemReplayVideo : VirtualizedScrollableList<VirtualizedScrollableList.DataSourceItemBase>.ListItemBase {

    [System.Serializable]
    public class Tag {
        public Text text;
        public URLImage icon;
        public GameObject root;
    }

    [System.Serializable]
    public class Duration {
        public Text text;
        public GameObject root;
    }

    public VRButton vrButton;
    public VRButton bgButton;
    public URLImage urlImage;
    public UnityEngine.UI.Image image;
    public UnityEngine.UI.Text textObject;
    public Duration duration;
    public GameObject borderObject;
    public GameObject root;
    public GameObject activeState;
    public Tag videoTag;

    [HideInInspector]
    public VirtualizedListReplay.DataSourceItem datasourceItem;

    public override GameObject GetRootObject() {
        return root;
    }

    /// <summary>
    /// Row height comes from the image's RectTransform rather than from the root object.
    /// </summary>
    public override float GetSize() {
        return image.gameObject.GetComponent<RectTransform>().rect.height;
    }

    /// <summary>
    /// Runs every frame for the row's lifetime and only ever hides the highlight; showing it is
    /// done by Activate and by the click handler.
    /// </summary>
    IEnumerator ToggleIsPlayingState() {
        while (true) {
            if ((!datasourceItem.isActive) && activeState.activeSelf) {
                activeState.SetActive(false);
            }
            yield return null;
        }
    }

    public override void Activate(VirtualizedScrollableList.DataSourceItemBase dataSourcebase) {
        VirtualizedListReplay.DataSourceItem dataSource = (VirtualizedListReplay.DataSourceItem)dataSourcebase;

        datasourceItem = dataSource;

        activeState.SetActive(datasourceItem.isActive);

        // The highlight is switched on straight away on click; the polling coroutine hides it
        // again on a later frame if the item's isActive is still false.
        vrButton.Init(() => { 
            dataSource.clickAction();
            dataSource.toggleIsPlaying(datasourceItem);
            activeState.SetActive(true);
        });

        urlImage.SetImage(dataSource.imageURL);

        textObject.text = !string.IsNullOrEmpty(dataSource.text) ? dataSource.text : string.Empty;

        duration.text.text = dataSource.duration.ToString("m:ss");

        // The badge is hidden only when the formatted text is exactly "0:00".
        if (duration.text.text == "0:00") {
            duration.root.SetActive(false);
        } else {
            duration.root.SetActive(true);
        }

        videoTag.root.SetActive(false);

        if (dataSource.keywords != null) {
            // Every keyword of type "quarter" overwrites the tag text, so the last match wins; the
            // icon is skipped when the URL is empty or the literal string "null".
            foreach (SolveTor.Keyword keyword in dataSource.keywords) {
                if (keyword.type == "quarter") {
                    videoTag.root.SetActive(true);
                    videoTag.text.text = keyword.name;
                    if (keyword.iconURL != "null" && !string.IsNullOrEmpty(keyword.iconURL)) {
                        videoTag.icon.SetImage(keyword.iconURL);
                    }
                }
            }
        }
        // The border shows only when there is caption text.
        borderObject.SetActive(!string.IsNullOrEmpty(dataSource.text));
        StartPersistentCoroutine(ToggleIsPlayingState());
    }
}
