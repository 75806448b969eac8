/*
 * Sample list items and data for VirtualizedScrollableList. Each DataSourceItemMock wraps an
 * Image. ListItemMock.Activate copies that image's sprite onto the Image on its root object and
 * keeps the data item. Its size is the root RectTransform's height. VitualizedListMock builds five
 * data items from its images array and passes them with the item template to the list's Init.
 */
using UnityEngine;

public class ListItemMock : VirtualizedScrollableList<VirtualizedScrollableList.DataSourceItemBase>.ListItemBase
{
    public UnityEngine.UI.Image image;
    public GameObject root;

    public DataSourceItemMock datasourceItem;

    public override GameObject GetRootObject()
    {
        return root;
    }

    public override float GetSize()
    {
        return root.GetComponent<RectTransform>().rect.height;
    }

    public override void Activate(VirtualizedScrollableList.DataSourceItemBase dataSourceBase)
    {
        // Throws if the list hands over a data item of any other type.
        var dataSource = (DataSourceItemMock)dataSourceBase;

        image = dataSource.image;
        GetRootObject().GetComponent<UnityEngine.UI.Image>().sprite = dataSource.image.sprite;

        datasourceItem = dataSource;
    }
}

public class DataSourceItemMock : VirtualizedScrollableList.DataSourceItemBase
{
    public UnityEngine.UI.Image image;

    public DataSourceItemMock(UnityEngine.UI.Image image)
    {
        this.image = image;
    }
}


public class VitualizedListMock : MonoBehaviour
{
    [SerializeField]
    VirtualizedScrollableList virtualizedList;
    [SerializeField]
    ListItemMock listItem;

    DataSourceItemMock[] dataSourceItems;

    [SerializeField]
    public UnityEngine.UI.Image[] images;

    public void Start()
    {
        // Needs at least five entries in images, or the indexing throws.
        dataSourceItems = new DataSourceItemMock[]
        {
            new DataSourceItemMock(images[0]),
            new DataSourceItemMock(images[1]),
            new DataSourceItemMock(images[2]),
            new DataSourceItemMock(images[3]),
            new DataSourceItemMock(images[4]),
        };

        virtualizedList.Init(listItem, dataSourceItems);
    }
}
