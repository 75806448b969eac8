/*
 * Holds serialized pairs of a pin transform and a UI prefab, with Zenject factories for the view
 * and for each pin.
 */
using TaldeVik.Environment;
using UnityEngine;
using Zenject;

public partial class POVStadiumView : MonoBehaviour
{
    [System.Serializable]
    public partial class UIPin
    {
        public Transform pin;
        public GameObject uiPrefab;

        public class Factory : Factory<UIPin, GameObject> {}
    }

    public class Factory : Factory<UiSource, POVStadiumView> {}
    [SerializeField] public UIPin[] uiPins;

}
