/*
 * Tags a seat piece with a type and a rotation amount. On Awake it records the current pose as the
 * one its ResetableTransform returns to.
 */
using UnityEngine;

namespace TaldeVik.Seating
{
    [RequireComponent(typeof(ResetableTransform))]
    public class Furniture : MonoBehaviour
    {
        [SerializeField]
        private Type type = default;
        [SerializeField]
        private float rotationAmount;

        public Type FurnitureType => type;
        public float RotationAmount => rotationAmount;

        /// <summary>
        /// Ref to the reset component that will reset the furniture back to its parent transform.  
        /// </summary>
        public ResetableTransform ResetableTransform { get; private set; }

        private void Awake()
        {
            ResetableTransform = GetComponent<ResetableTransform>();
            // The baseline is whatever transform the object has when Awake runs.
            ResetableTransform.OverrideOriginalWithCurrentTransform();
        }
    
        /// <summary>
        /// Explicit values keep saved selections tied to the same number even if entries are
        /// reordered.
        /// </summary>
        public enum Type
        {
            Single = 0,
            Double = 1,
            Triple = 2,
            Quadruple = 3
        }
    }
}
