/*
 * Asset, created from the Suite/Furniture menu, that holds the furniture prefabs of one suite
 * type, one prefab for each seat count from single to quad. SeatingArrangement reads only
 * SingleSeat and DoubleSeat from it.
 */
using UnityEngine;

namespace TaldeVik.Seating
{
    [CreateAssetMenu(menuName = "Suite/Furniture")]
    public class SuiteFurniture : ScriptableObject
    {
        // CACHED DATA
        [SerializeField]
        private SuiteType suiteType;

        // SINGLE SEAT FURNITURE
        [SerializeField]
        private GameObject singleSeat;

        // DOUBLE SEAT FURNITURE
        [SerializeField]
        private GameObject doubleSeat;

        // TRPLE SEAT FURNITURE
        [SerializeField]
        public GameObject tripleSeat;

        // QUAD SEAT FURNITURE
        [SerializeField]
        public GameObject quadSeat;


        // Getters
        public SuiteType SuiteType { get { return suiteType; } }
        /// <summary>
        /// The getters give read access, but tripleSeat and quadSeat are also public fields and can
        /// be written directly.
        /// </summary>
        public GameObject SingleSeat { get { return singleSeat; } }
        public GameObject DoubleSeat { get { return doubleSeat; } }
        public GameObject TripleSeat { get { return tripleSeat; } }
        public GameObject QuadSeat { get { return quadSeat; } }
    }
}
