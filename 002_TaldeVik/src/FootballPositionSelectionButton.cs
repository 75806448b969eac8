/*
 * Holds the references for one position button that FootballPositionSelectionSubPanel clones,
 * labels, lays out and highlights.
 */
using UnityEngine;
using UnityEngine.UI;

public class FootballPositionSelectionButton : MonoBehaviour
{
    public Text positionText;
    public string positionID;
    public VRButton selectPosButton;
    public GameObject root;
    public RectTransform rectTran;

    public GameObject selectedBG;
    public GameObject unselectedBG;
}
