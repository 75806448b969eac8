/*
 * Moves a seating layout so that a chosen seat sits over the origin and faces forward, and fills
 * furniture pins with prefabs from a SuiteFurniture asset. Awake caches the ResetableTransform on
 * the same object, which acts as the parent that gets moved. CenterSeatInArrangement first undoes
 * the previous centering on the parent and on every seat's furniture, then moves and rotates the
 * parent around the chosen seat. SetFurniture records each spawned instance in a list that
 * ClearFurniture and ShowFurniture work on. SetFurniture never empties that list, so calling it
 * twice without ClearFurniture in between leaves both sets in place and tracked.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TaldeVik.Seating
{
    [RequireComponent(typeof(ResetableTransform))]
    public class SeatingArrangement : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("The seating pin where the user will be places when in a single player room")]
        private Seat singlePlayerSeat;
        [SerializeField]
        [Tooltip("The array of seating pins in this arrangement.")]
        private Seat[] seats;
        [SerializeField]
        [Tooltip("The array of furniture pins for this arrangement.")]
        private Furniture[] furnitures;

        private ResetableTransform seatsParent;

        // Keep track of the created furniture
        private readonly List<GameObject> furnitureAssetInstances = new List<GameObject>();

        public Seat SinglePlayerSeat
        {
            get { return singlePlayerSeat; }
        }

        public Seat[] Seats
        {
            get { return seats; }
        }

        private void Awake()
        {
            // Cached in Awake, so CenterSeatInArrangement must not run before this object has
            // woken.
            seatsParent = GetComponent<ResetableTransform>();
        }

        /// <summary>
        /// Centers the chosen seat in the arrangement and makes it face forward to the user.
        /// </summary>
        /// <param name="seat"></param>
        public void CenterSeatInArrangement(Seat seat)
        {
            // The layout is reset first so the seat's world position is read from the
            // untransformed layout; without this, each call would add its offset and rotation to
            // the previous one.
            seatsParent.ResetTransform();
            ResetFurnitureRotation();

            // Negating the seat's position moves the parent the opposite way in x and z: with the
            // reset parent at the origin, a seat at (2, 0, 5) puts the parent at (-2, y, -5), so
            // the seat ends up over (0, 0).
            Vector3 pos = -seat.transform.position;
            // The parent's own height is kept, so centering only shifts the layout horizontally.
            pos.y = seatsParent.transform.position.y;
            seatsParent.transform.position = pos;

            // Rotate the chosen seat in the arrangement to face the same direction as the user
            Vector3 seatpos = seat.transform.position;
            // The whole layout turns about the vertical axis through the seat by that seat's
            // furniture RotationAmount, in degrees; the seat stays where it is and only the rest
            // swings around it.
            seatsParent.transform.RotateAround(seatpos, Vector3.up, seat.myFurniture.RotationAmount);
            // The chosen seat's furniture is then given world identity rotation, so it faces
            // forward whatever the layout's rotation; ResetFurnitureRotation undoes this on the
            // next call.
            seat.myFurniture.ResetableTransform.transform.rotation = Quaternion.identity;
        }

        /// <summary>
        /// Restores every seat's furniture rotation, clearing the forward-facing override that an
        /// earlier CenterSeatInArrangement placed on one of them.
        /// </summary>
        private void ResetFurnitureRotation()
        {
            for (int i = 0; i < seats.Length; i++)
            {
                seats[i].myFurniture.ResetableTransform.ResetRotation();
            }
        }

        /// <summary>
        /// Set the furniture based on the SuiteFurniture object passed in. This object will represent a stadium style location with many variations of seating.
        /// </summary>
        /// <param name="furniturePieces"></param>
        public void SetFurniture(SuiteFurniture furniturePieces)
        {
            if (furniturePieces == null)
            {
                Debug.LogError("The loaded SuiteFurniture asset bundle is null. Make sure the asset bundle is configured correctly.");
                return;
            }

            //Loop through each furnitue pin and instantiate the prefabs as children of the furniture pins.
            for (int i = 0; i < furnitures.Length; i++)
            {
                GameObject furniturePrefab = null;

                // Only Single and Double pins are given a prefab; any other type is skipped.
                switch (furnitures[i].FurnitureType)
                {
                    case Furniture.Type.Single:
                        {
                            furniturePrefab = furniturePieces.SingleSeat;
                            break;
                        }
                    case Furniture.Type.Double:
                        {
                            furniturePrefab = furniturePieces.DoubleSeat;
                            break;
                        }

                    default:
                        {
                            continue;
                        }
                }

                // Each instance is parented to its pin, then its local transform is zeroed so it
                // sits exactly on the pin whatever the prefab's own offsets.
                GameObject furnitureInstance = Instantiate(furniturePrefab, furnitures[i].transform);
                furnitureInstance.transform.localPosition = Vector3.zero;
                furnitureInstance.transform.localRotation = Quaternion.identity;
                furnitureInstance.transform.localScale = Vector3.one;
                // Tracking the instances is what lets ClearFurniture and ShowFurniture reach them
                // later.
                furnitureAssetInstances.Add(furnitureInstance);
            }
        }

        // Clear out the current furniture
        public void ClearFurniture()
        {
            foreach (GameObject go in furnitureAssetInstances)
            {
                Destroy(go);
            }
            // The list is emptied after destroying, so later ShowFurniture calls only touch
            // instances that still exist.
            furnitureAssetInstances.Clear();
        }

        // Show or hide the furniture pieces
        public void ShowFurniture(bool show)
        {
            foreach (GameObject go in furnitureAssetInstances)
            {
                go.SetActive(show);
            }
        }
    }
}
