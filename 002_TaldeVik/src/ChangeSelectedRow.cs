using UnityEngine;

/// <summary>
///   <para>Changes the selected row to be highlighted</para>
/// </summary>
public class ChangeSelectedRow : MonoBehaviour
{
    [SerializeField]
    private Transform selectedRowImage;

    public BoxCollider[] collidersList;
    public GameObject[] playerCards;

    private float topRowPosition;
    private int currentPlayerCard;

    [SerializeField]
    private float imageSize = 800;

    void Awake()
    {
        // Row 0's position is taken from where the highlight starts.
        topRowPosition = selectedRowImage.localPosition.y;
    }

    public void SelectRow(int index)
    {
        //Selected row is highlighted
        Vector3 SelectedRowPosition = selectedRowImage.localPosition;
        // Rows are spaced evenly, e.g. an imageSize of 800 with 4 colliders gives steps of 200, so
        // index 2 sits 400 below the top.
        SelectedRowPosition.y = topRowPosition - (index * imageSize / collidersList.Length);

        selectedRowImage.localPosition = SelectedRowPosition;


        //Fronts of Card are updated an shown to panel
        playerCards[currentPlayerCard].SetActive(false);
        // The previous card is hidden first; with an equal index the same card is simply shown
        // again.
        playerCards[index].SetActive(true);

        currentPlayerCard = index;
    }
}
