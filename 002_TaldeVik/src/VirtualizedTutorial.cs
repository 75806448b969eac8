/*
 * Lists tutorials from the main-menu data in a virtualized list, each row showing an image loaded
 * from a URL and a line of text. Create is subscribed to the "mainMenuGames" data key at Start and
 * unsubscribed at OnDestroy. Each time data arrives it rebuilds the item array and calls Init.
 */
using TaldeVik.Core;
using System;
using System.Linq;
using SolveTor;
using UnityEngine;
using UnityEngine.UI;

public class VirtualizedTutorial : MonoBehaviour
{
    [Serializable]
    public class ListItem : VirtualizedList.IListItem
    {
        public URLImage urlImage;
        public Text text;
        public GameObject root;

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
        public string imageURL;
        public string text;

        public override void Activate(VirtualizedList.IListItem listItemBase)
        {
            Debug.Log("Activate " + text);
            ListItem listItem = (ListItem) listItemBase;
            // Loads the image through URLImage from the content URI built in Create.
            listItem.urlImage.SetImage(imageURL);
            listItem.text.text = text;
        }
    }

    [SerializeField]
    private VirtualizedList virtualizedList;
    [SerializeField]
    private ListItem[] listItems;
    private DataSourceItem[] dataSourceItems;

    private void Start()
    {
        MainMenuDataManager.instance.Subscribe("mainMenuGames", Create);
    }

    private void OnDestroy()
    {
        MainMenuDataManager.instance.Unsubscribe("mainMenuGames", Create);
    }

    public void Create(Database genericDatabase)
    {
        var database = (MainMenuDatabase) genericDatabase;
        // Returns without changing the list when the data is null or has no main-menu games; an
        // empty tutorials collection still reaches Init with zero items.
        if (database == null || database.mainMenuGames.Count <= 0)
        {
            return;
        }
        Tutorial[] tutorials = database.tutorials.ToArray();
        dataSourceItems = new DataSourceItem[tutorials.Length];

        for (int i = 0; i < dataSourceItems.Length; i++)
        {
            dataSourceItems[i] = new DataSourceItem();
        }

        for (int i = 0; i < tutorials.Length; i++)
        {
            var dataSourceItem = dataSourceItems[i];
            var tutorial = tutorials[i];
            dataSourceItem.text = tutorial.text;
            // Image paths are turned into content URIs before a row loads them.
            dataSourceItem.imageURL = PathUtils.GetContentUriFromPath(tutorial.imageURL);
        }
        // Init runs on every update, without the first-time flag that the other lists use.
        virtualizedList.Init(listItems, dataSourceItems);
    }
}
