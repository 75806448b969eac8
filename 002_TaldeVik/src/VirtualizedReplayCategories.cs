/*
 * Builds the list of replay categories and switches the replay panel between this category list
 * and the video list. Create rebuilds one item per category and keeps a category active if an item
 * with the same name was active. On its first call it also opens the first category, or an empty
 * video list when there are none. Each item's click action makes that item the only active one and
 * switches the dropdown and animator to the video view. It also rewires the dropdown button to
 * return to the categories and passes the category to VirtualizedListReplay.Create.
 */
using System;
using UnityEngine;
using SolveTor;
using System.Linq;
using UnityEngine.UI;

public class VirtualizedReplayCategories : MonoBehaviour
{
    [Serializable]
    public class ListItem : VirtualizedList.IListItem
    {
        public Text text;
        public VRButton selectButton;
        public GameObject root;
        public Image buttonImage;
        public Sprite active;
        public Sprite inactive;

        public DataSourceItem datasourceItem;
        public override GameObject GetRootObject()
        {
            return root;
        }

        public override void PreScrollAnim()
        {
        }

        public override void PostScrollAnim()
        {
        }
    }

    [Serializable]
    public class DataSourceItem : VirtualizedList.IDataSourceItem
    {
        public string text;
        public Action callback;
        public bool isActive;

        public override void Activate(VirtualizedList.IListItem listItemBase)
        {
            ListItem listItem = (ListItem) listItemBase;
            listItem.text.text = text;
            listItem.selectButton.Init(callback);
            listItem.buttonImage.sprite = isActive ? listItem.active : listItem.inactive;
            // Back-reference that UpdateCategoriesState reads to restyle rows that are already
            // showing.
            listItem.datasourceItem = this;
        }
    }

    [SerializeField]
    private VirtualizedList virtualizedList;
    [SerializeField]
    private VirtualizedListReplay virtualizedListReplay;
    [SerializeField]
    private Animator replayUIAnimator;
    private int showCategoriesHash = Animator.StringToHash("ShowCategories");
    [SerializeField]
    private ListItem[] listItems;
    [SerializeField]
    private Dropdown dropdown;
    private DataSourceItem[] dataSourceItems;
    [SerializeField]
    private GameObject hider;
    /// <summary>
    /// True until the first Create; it chooses between Init with auto-selection and a plain
    /// refresh.
    /// </summary>
    private bool categoriesNeedInit = true;

    [Serializable]
    private class Dropdown
    {
        public VRButton dropdownVrButton;
        public Text dropdownTitle;
        public GameObject dropdownShowVideos;
        public GameObject dropdownShowCategories;
        public GameObject root;
    }

    public void Create(ReplayDatabase replayDatabase)
    {
        ReplayCategory[] replayCategories = replayDatabase.replayCategories.GetAllElements().ToArray();
        DataSourceItem[] previousItems = dataSourceItems;
        dataSourceItems = new DataSourceItem[replayCategories.Length];

        for (int i = 0; i < dataSourceItems.Length; i++)
        {
            dataSourceItems[i] = new DataSourceItem();
        }

        for (int i = 0; i < replayCategories.Length; i++)
        {
            var dataSourceItem = dataSourceItems[i];
            var replayCategory = replayCategories[i];

            dataSourceItem.text = replayCategory.name;
            // Active state is matched by category name against the previous build; on the first
            // build previousItems is null, so every item starts inactive.
            dataSourceItem.isActive = previousItems != null && previousItems.Any(p => p != null && p.isActive && p.text == replayCategory.name);
            dataSourceItem.callback = ClickAction(i, replayDatabase, dataSourceItem.text, dataSourceItem);
        }
        if (categoriesNeedInit)
        {
            // With no categories, one empty item is added so the list has a row, and the video
            // list is created for index 0, which shows its placeholder.
            if (dataSourceItems.Length <= 0)
            {
                dataSourceItems = new DataSourceItem[1];
                dataSourceItems[0] = new DataSourceItem();
                hider.SetActive(false);
                virtualizedListReplay.Create(0, replayDatabase);
            }
            else
            {
                // Opens the first category at once, marking it active and showing its videos.
                ClickAction(0, replayDatabase, replayCategories[0].name, dataSourceItems[0]).Invoke();
            }

            // With zero or one category there is nothing to choose, so the dropdown is hidden.
            if (replayCategories.Length <= 1)
            {
                dropdown.root.SetActive(false);
            }
            virtualizedList.Init(listItems, dataSourceItems);
            categoriesNeedInit = false;
        }
        else
        {
            virtualizedList.RefreshDataSource(dataSourceItems);
        }
    }

    private void UpdateCategoriesState()
    {
        // Activate sets sprites only when a row is bound, so rows already on screen are restyled
        // here after the active item changes.
        foreach (var item in listItems)
        {
            // Rows never activated have no datasourceItem and are skipped.
            if (item.datasourceItem == null)
            {
                continue;
            }
            item.buttonImage.sprite = item.datasourceItem.isActive ? item.active : item.inactive;
        }
    }

    private Action ClickAction(int categoryIndex, ReplayDatabase replayDatabase, string categoryName, DataSourceItem dataSourceItem)
    {
        return () =>
        {
            foreach (var item in dataSourceItems)
            {
                item.isActive = ReferenceEquals(item, dataSourceItem) ? true : false;
            }
            hider.SetActive(false);
            dropdown.dropdownShowCategories.SetActive(false);
            dropdown.dropdownShowVideos.SetActive(true);
            replayUIAnimator.SetBool(showCategoriesHash, false);
            dropdown.dropdownTitle.text = categoryName;
            // Rebound on every click to return to the category view: it shows the hider and the
            // category state, retitles the dropdown, fades the video list and refreshes row
            // sprites.
            dropdown.dropdownVrButton.Init(() =>
            {
                hider.SetActive(true);
                dropdown.dropdownShowCategories.SetActive(true);
                dropdown.dropdownShowVideos.SetActive(false);
                replayUIAnimator.SetBool(showCategoriesHash, true);
                dropdown.dropdownTitle.text = "CATEGORIES";
                virtualizedListReplay.FadeReplayList();
                UpdateCategoriesState();
            });
            virtualizedListReplay.Create(categoryIndex, replayDatabase);
        };
    }
}
