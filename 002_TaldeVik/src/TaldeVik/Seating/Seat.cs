/*
 * Exposes a seat's head pin and finds the Furniture component on the seat's parent during Awake.
 */
using UnityEngine;

namespace TaldeVik.Seating
{
    public class Seat : MonoBehaviour
    {
        [SerializeField] private Transform headPin;
        public Transform HeadPin => headPin;

        public Furniture myFurniture { get; private set; }

        private void Awake()
        {
            myFurniture = transform.parent.GetComponent<Furniture>();
        }

        private void Start()
        {
            // Sets the head pin's world height to zero and keeps its x and z.
            headPin.position = new Vector3(headPin.position.x, 0, headPin.position.z);
        }
    }
}
