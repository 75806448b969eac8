/*
 * Holds a button, a label and foul, yellow-card and red-card icons.
 */
using TaldeVik;
using UnityEngine;
using UnityEngine.UI;

public class LiveStatsFoulIcon : MonoBehaviour
{
    public VRButton vrButton;
    public Text text;

    public GameObject foulIcon;
    public GameObject yellowCardIcon;
    public GameObject redCardIcon;
}
