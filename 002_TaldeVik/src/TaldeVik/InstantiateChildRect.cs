/*
 * Creates one RectTransform prefab through the Zenject container so its injections are resolved.
 * It parents the instance under this object and then overwrites the instance's local rect, z
 * position, scale and rotation with the serialized values. The creation runs on the second Update
 * call rather than in Awake or Start. After that the frame counter keeps rising, so the prefab is
 * created only once.
 */
using TaldeVik.Utils;
using UnityEngine;
using Zenject;

namespace TaldeVik
{
    /// <summary>
    /// This is used to instantiate a child for the game object this script is placed on.
    /// Often used for loading bars, or anything that needs one prefab that would be placed on multiple scenes
    /// so that many instances don't have to be made. 
    /// </summary>
    public class InstantiateChildRect : MonoBehaviour
    {
        [Header("General")]
        [Tooltip("This object will be instantiated and then childed to this, the parent object")]
        [SerializeField] private RectTransform _childRectPrefab;

        [Header("Rect transform values")]
        [Tooltip("The local rect values of the instantiated child object after it's been parented.")]
        [SerializeField] private Rect _localRectProperties;

        [Tooltip("The local scale of the instantiated child object after it's been parented.")]
        [SerializeField] private Vector3 _localScale;

        [Tooltip("Set the local z position")] 
        [SerializeField] private float _localZPosition;

        private RectTransform _instantiatedChildRect;

        [Inject]
        private DiContainer container;

        /// <summary>
        /// Counts Update calls; it equals 2 on exactly one frame, which is the only frame that
        /// creates the child.
        /// </summary>
        private int counter;
        
        private void Update()
        {
            counter++;
            if (counter == 2)
            {
                if (_childRectPrefab != null)
                {
                    _instantiatedChildRect = InstantiateObjectFromPrefab();
                    // Parenting comes before the local values are written, because those values
                    // are relative to this parent.
                    _instantiatedChildRect.transform.SetParent(this.transform);
                    SetLocalTransformValues(_instantiatedChildRect);
                }
                else
                {
                    Debug.LogError("Your prefab in the object " + gameObject.name + " is null. Be sure to set this.");
                }
            }
        } 
        
        /// <summary>
        /// Instantiate the child object using the field prefab. Becomes the _instantiatedChildRect upon use. 
        /// </summary>
        /// <returns>the instantiated object of type RectTransform</returns>
        private RectTransform InstantiateObjectFromPrefab()
        {
            // InstantiatePrefab returns the new GameObject, and the RectTransform is read from its
            // root.
            return container.InstantiatePrefab(_childRectPrefab).GetComponent<RectTransform>();
        }

        /// <summary>
        /// This sets the local rect, position, scale, and rotation of the instantiated object.
        /// </summary>
        private void SetLocalTransformValues(RectTransform rectTransform)
        {
            // SetRect is given the x, y, width and height of the serialized rect; the z position
            // is written separately below.
            rectTransform.SetRect(_localRectProperties.x, _localRectProperties.y, _localRectProperties.width,
                _localRectProperties.height);

            // Not sure why the z position can't be set by SetRect
            rectTransform.anchoredPosition3D = new Vector3(rectTransform.anchoredPosition3D.x,
                rectTransform.anchoredPosition3D.y, _localZPosition);

            // Scale is copied component by component from the serialized vector, and rotation is
            // reset so the child matches the parent's orientation.
            rectTransform.localScale = new Vector3(_localScale.x, _localScale.y, _localScale.z);
            rectTransform.localRotation = Quaternion.identity;
        }
    }
}
