/*
 * Fills a scrollable list with the videos of one replay category and plays the chosen video, with
 * a pin for each camera view on a mini stadium. Create rebuilds the item array and carries each
 * item's active state over by image URL. It then initializes the list on the first call or
 * refreshes it on later calls; an empty category shows a placeholder instead. Each item's click
 * action marks that item as the only active one and calls PlayReplay, which starts the first
 * view's video and spawns pins that switch between views. When the stadium view changes to
 * replays, the first item of the last shown category is played.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SolveTor;
using UnityEngine.UI;

public class VirtualizedListReplay : Coroutiner
{
    private const string NoVideoAvalaible = "Come back soon to see clips and highlights.";
    private const string VideoAvalaible = "Select the play button to start a video.";

    [System.Serializable]
    private class ReplayScreenPlaceholder
    {
        public GameObject placeholderRoot;
        public GameObject screenArrow;
        public Text replayCenterText;
    }

    [Header("POV icons")]
    [SerializeField]
    private Transform povParent;
    [SerializeField]
    private VRButton povButtonPrefab;
    [SerializeField]
    private Sprite povLowSprite;
    [SerializeField]
    private Sprite povMovingSprite;
    [SerializeField]
    private Animator miniStadiumAnimator;
    [SerializeField]
    private Texture2D soccerField;
    [SerializeField]
    private Texture2D footballField;
    [SerializeField]
    private MeshRenderer miniStadiumMesh;
    /// <summary>
    /// Both hashes come from the same "Show" parameter name but are set on different animators: the
    /// mini stadium and each pin.
    /// </summary>
    private static int SHOW_POV_PINS_HASH = Animator.StringToHash("Show");
    private static int SHOW_MINI_STADIUM_HASH = Animator.StringToHash("Show");
    /// <summary>
    /// Pin objects spawned by PlayReplay; DestroyPOVPins destroys them and empties the list.
    /// </summary>
    private List<GameObject> povInstances = new List<GameObject>();
    [SerializeField]
    private ReplayScreenPlaceholder replayScreenPlaceholder;
    /// <summary>
    /// Videos of the category shown last, or null when it had no clips; used to auto-play its first clip when the
    /// stadium view switches to replays.
    /// </summary>
    private ReplayVideo[] lastReplayVideos;

    private void Start()
    {
        POVManager.changedStadiumView += HandleChangedStadiumView;

        // The field texture is picked by the sport string; any other value leaves the material's
        // texture unchanged.
        var sport = ((GameDatabase)GameDataManager.instance.database).baseGameData.sport;
        if(sport == "soccer")
        {
            miniStadiumMesh.material.mainTexture = soccerField;
        } 
        else if(sport == "college-football")
        {
            miniStadiumMesh.material.mainTexture = footballField;
        }
    }

    private void OnDestroy()
    {
        POVManager.changedStadiumView -= HandleChangedStadiumView;
    }

    private void HandleChangedStadiumView(GamePOV pov)
    {
        if(pov.isReplays)
        {
            if(lastReplayVideos != null)
            {
                if (lastReplayVideos.Length > 0)
                {
                    // Runs the first item's click action, marking it active and playing its video;
                    // dataSourceItems was filled by the same Create call, so index 0 matches
                    // lastReplayVideos[0].
                    ClickAction(lastReplayVideos[0], dataSourceItems[0]).Invoke();
                }
            }
        }
    }

    public class PinType
    {
        public const string Moving = "Moving";
        public const string High = "High";
        public const string Low = "Low";
    }

    public class PinOrientation
    {
        public const string Right = "Right";
        public const string Left = "Left";
    }

    /// <summary>
    /// True until the first Create; it chooses between Init and RefreshDataSource and decides
    /// whether active states are carried over.
    /// </summary>
    private bool replaysNeedInit = true;

    [SerializeField]
    private ReplayMenu replayMenu;
    [SerializeField]
    private VirtualizedScrollableList virtualizedList;
    [SerializeField]
    private ListItemReplayVideo listItem;
    private DataSourceItem[] dataSourceItems;

    /// <summary>
    /// Index of the category last passed to Create; RefreshReplay rebuilds only when an update
    /// targets this index.
    /// </summary>
    private int categoryActive;

    [Serializable]
    public class DataSourceItem : VirtualizedScrollableList.DataSourceItemBase
    {
        public string imageURL;
        public string text;
        public string keyword;
        public DateTime duration;
        public Action clickAction;
        public bool isActive;
        public Keyword[] keywords;

        public Action<DataSourceItem> toggleIsPlaying;
    }

    /// <summary>
    /// Scans every category for a matching channel but rebuilds only when the match sits at
    /// categoryActive; e.g. with categoryActive 2, a change on the channel of category 0 is
    /// ignored.
    /// </summary>
    public void RefreshReplay(string channel, ReplayDatabase database)
    {
        for (int i = 0; i < database.replayCategories.Count; i++)
        {
            var currentCategory = database.replayCategories[i];
            if (currentCategory.subscribeChannel == channel)
            {
                if (i == categoryActive)
                {
                    Create(i, database);
                }
            }
        }
    }

    public void Create(int replayCategoryIndex, ReplayDatabase database)
    {
        // Stored first so RefreshReplay follows this category even when it turns out to be empty.
        categoryActive = replayCategoryIndex;
        replayScreenPlaceholder.placeholderRoot.SetActive(false);
        // This flag is true when there is nothing to show: a null database, no categories, a null
        // category or zero videos.
        bool noVideosAvailable = true;
        if (database != null && database.replayCategories.Count > 0 && database.replayCategories[replayCategoryIndex] != null
            && database.replayCategories[replayCategoryIndex].videos.Length > 0)
        {
            noVideosAvailable = false;
        }
        if (noVideosAvailable)
        {
            replayScreenPlaceholder.placeholderRoot.SetActive(true);
            // The empty array is still handed to the list below, so old rows are cleared.
            dataSourceItems = new DataSourceItem[] { };
            lastReplayVideos = null;
            replayScreenPlaceholder.replayCenterText.text = NoVideoAvalaible;
            replayScreenPlaceholder.screenArrow.SetActive(false);
        }
        else
        {
            var replays = database.replayCategories[replayCategoryIndex].videos;
            lastReplayVideos = replays;
            // Kept so active flags can be matched by image URL against the new items.
            var lastVirtualItems = dataSourceItems;
            dataSourceItems = new DataSourceItem[replays.Length];

            for (int i = 0; i < dataSourceItems.Length; i++)
            {
                dataSourceItems[i] = new DataSourceItem();
            }
            for (int i = 0; i < replays.Length; i += 1)
            {
                var dataSourceItem = dataSourceItems[i];
                var replay = replays[i];

                dataSourceItem.text = replay.name;
                dataSourceItem.imageURL = replay.iconURL;
                dataSourceItem.imageURL = PathUtils.GetContentUriFromPath(replay.iconURL);
                dataSourceItem.keywords = replay.keywords;
                // The first view's seconds become DateTime ticks, e.g. 90 seconds gives
                // 900,000,000 ticks, read as the time of day 00:01:30. Each video needs at least
                // one view.
                dataSourceItem.duration = new DateTime(replay.povs[0].duration * TimeSpan.TicksPerSecond);

                // Captures this item so a click can mark it as the only active one.
                dataSourceItem.clickAction = ClickAction(replay, dataSourceItem);
            }
            foreach (var item in dataSourceItems)
            {
                // The first build has no old items, so the carry-over is skipped; later, any old
                // item with the same image URL passes on its active flag.
                if (!replaysNeedInit)
                {
                    foreach (var lastItem in lastVirtualItems)
                    {
                        if (item.imageURL == lastItem.imageURL)
                        {
                            item.isActive = lastItem.isActive;
                        }
                    }
                }

                // Marks the given item active and every other item inactive, comparing by
                // reference.
                item.toggleIsPlaying = (datasouce) =>
                {
                    Debug.Log(datasouce.text);
                    foreach (DataSourceItem dataSourceItem in dataSourceItems)
                    {
                        if (ReferenceEquals(dataSourceItem, datasouce))
                        {
                            dataSourceItem.isActive = true;
                            datasouce.isActive = true;
                        }
                        else
                        {

                            dataSourceItem.isActive = false;
                        }
                    }
                };
            }
            // Undoes the lock set by FadeReplayList.
            virtualizedList.Unlock();
        }

        if (replaysNeedInit)
        {
            // The first call initializes the list with the row template; later calls only swap in
            // the new data.
            virtualizedList.Init(listItem, dataSourceItems);
            replaysNeedInit = false;
        }
        else
        {
            virtualizedList.RefreshDataSource(dataSourceItems);
        }
    }

    public void FadeReplayList()
    {
        // Locks the list, removes the view pins and hides the mini stadium; Create unlocks the
        // list again when it has videos.
        virtualizedList.Lock();
        DestroyPOVPins();
        miniStadiumAnimator.SetBool(SHOW_MINI_STADIUM_HASH, false);
    }

    private void DestroyPOVPins()
    {
        foreach (var pinInstance in povInstances)
        {
            Destroy(pinInstance);
        }

        povInstances.Clear();
    }

    private Action ClickAction(ReplayVideo currentVideo, DataSourceItem dataSourceItem)
    {
        return () =>
        {
            foreach (var item in dataSourceItems)
            {
                // Only the clicked item stays active, comparing by reference.
                item.isActive = ReferenceEquals(item, dataSourceItem) ? true : false;
            }

            PlayReplay(currentVideo);
        };
    }

    private void PlayReplay(ReplayVideo currentVideo)
    {
        DestroyPOVPins();

        //set the animator state - if we only have one fixed POV, the mini stadium doesn't show
        bool showMiniStadium = currentVideo.povs.Length > 1;
        miniStadiumAnimator.SetBool(SHOW_MINI_STADIUM_HASH, showMiniStadium);
        
        replayScreenPlaceholder.placeholderRoot.SetActive(false);
        // The first view always starts playing; the pins created below switch to other views.
        StartPersistentCoroutine(replayMenu.PlayVideoCoroutine(currentVideo.povs[0].videoData));

        for (int i = 0; i < currentVideo.povs.Length; i++)
        {
            var pov = currentVideo.povs[i];
            if (string.IsNullOrEmpty(pov.pinType))  //we don't create the POV buttons for fixed cameras - so no POV ref
            {
                continue;
            }
            GameObject povButton = GameObject.Instantiate(povButtonPrefab.gameObject);
            povButton.transform.SetParent(povParent);
            // Pin coordinates are scaled per axis into povParent's local space with z set to 0,
            // e.g. pin (10, 1) lands at (0.927, 0.473, 0).
            povButton.transform.localPosition = new Vector3(pov.pinPosition.x * 0.0927f, pov.pinPosition.y * 0.473f);
            // Right leaves the pin unflipped; Left or any other value rotates it 180 degrees on x.
            float xRotation = pov.pinOrientation == PinOrientation.Right ? 0 : 180;
            povButton.transform.localEulerAngles = new Vector3(xRotation, 90, 90);
            povButton.transform.localScale = new Vector3(0.005f, 0.01f, 0.016f);
            var animator = povButton.GetComponent<Animator>();
            animator.SetBool(SHOW_POV_PINS_HASH, true);
            var image = povButton.GetComponent<Image>();
            // Any other pin type keeps the prefab's sprite.
            if (pov.pinType == PinType.Low)
            {
                image.sprite = povLowSprite;
            }
            else if (pov.pinType == PinType.Moving)
            {
                image.sprite = povMovingSprite;
            }
            // Highlights the pin of the view PlayReplay started; if the first view is a fixed
            // camera, no pin is highlighted at the start.
            if (i == 0)
            {
                image.color = Color.yellow;
            }

            var povVRButton = povButton.GetComponent<VRButton>();
            // pov and image are declared inside the loop, so each button captures its own view and
            // image. A click plays that view, resets all pins to white and highlights this one.
            povVRButton.Init(() =>
            {
                StartPersistentCoroutine(replayMenu.PlayVideoCoroutine(pov.videoData));
                foreach (var povInstance in povInstances)
                {
                    povInstance.GetComponent<Image>().color = Color.white;
                }
                image.color = Color.yellow;
            });
            povInstances.Add(povButton);
        }
    }
}
