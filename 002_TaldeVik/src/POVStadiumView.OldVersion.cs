using UnityEngine;

/// <summary>
/// The suite rig's parts that the older suite code reads: the POV id the rig stands for, the
/// navigation pins (each with the kind of POV it leads to and the way its arrow points), the pins
/// the suite's asset bundles hang on, and for each UI pin the menu it holds.
/// </summary>
public partial class POVStadiumView
{
    public enum POVType
    {
        Stadium,
        Replay,
        ExitSuite
    }

    public enum ArrowDirection
    {
        None,
        Down,
        Right,
        Up,
        Left
    }

    [System.Serializable]
    public class POVPin
    {
        public Transform pin;
        public POVType type;
        public ArrowDirection arrowDir;
    }

    public partial class UIPin
    {
        /// <summary>The Resources path of the menu this pin holds.</summary>
        public string menuType;
        /// <summary>True: every suite gets its own copy of the menu; false: one menu follows the POV.</summary>
        public bool replicateUI;
    }

    [HideInInspector] public string id;
    [SerializeField] public POVPin[] povPins = new POVPin[0];
    [SerializeField] public Transform suitePin;
    [SerializeField] public Transform fixedObjectsPin;
}
