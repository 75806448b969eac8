using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace TaldeVik
{
    /// <summary>
    /// Instantiate a rect transform and add it to a generated grid.
    /// </summary>
    public class CreateRectTransGrid : MonoBehaviour
    {
        public GameObject[] Items
        {
            get { return _items; }
        }

        public RectTransform BaseItem
        {
            get { return _baseItem; }
            set
            {
                _baseItem = value;
                // Items are created under the base item's own parent, so it is updated with the
                // item.
                _baseItemsParent = _baseItem.parent;
            }
        }

        [Tooltip("The item that will be instantiated.")]
        [SerializeField] private RectTransform _baseItem = null;
        [Tooltip("The number of items to instantiate.")]
        [SerializeField] private int _totalItems = 0;
        [SerializeField] [Tooltip("How far apart the items are going across (x) and down (y).")]
        private Vector2 _spacing = default(Vector2);
        [SerializeField] [Tooltip("Generate the grid on awake?")]
        private bool _activateOnAwake = false;

        private Transform _baseItemsParent;
        private GridLayoutGroup _gridLayoutGroup;
        private GameObject[] _items;

        void Awake()
        {
            if (_activateOnAwake)
            {
                Init(_baseItem, _totalItems);
            }
        }

        /// <summary>
        /// Instantiates and adds new item to the generated grid
        /// </summary>
        /// <param name="baseItem"></param>
        /// <param name="numItems"></param>
        public void Init(RectTransform baseItem, int numItems)
        {
            // The baseItem passed in is used for the copies, the cell size and the parent.
            _baseItem = baseItem;
            _baseItemsParent = baseItem.parent;

            if (_items != null)
            {
                foreach (GameObject item in _items)
                {
                    if (item != null)
                    {
                        Destroy(item);
                    }
                }
            }

            Create(numItems);

            // A second Init reuses the GridLayoutGroup already on this object, as Unity does not
            // allow another one on the same object.
            _gridLayoutGroup = gameObject.GetComponent<GridLayoutGroup>();
            if (_gridLayoutGroup == null)
            {
                _gridLayoutGroup = gameObject.AddComponent<GridLayoutGroup>();
            }
            _gridLayoutGroup.cellSize = new Vector2(_baseItem.GetComponent<RectTransform>().rect.width, _baseItem.GetComponent<RectTransform>().rect.height);
            _gridLayoutGroup.spacing = _spacing;
        }

        /// <summary>
        /// Creates the given number of RectTransforms.
        /// </summary>
        /// <param name="numItems"></param>
        private void Create(int numItems)
        {
            List<GameObject> tmpItems = new List<GameObject>();
            for (int i = 0; i < numItems; i++)
            {
                tmpItems.Add(Create<RectTransform>(_baseItem, _baseItemsParent).gameObject);
            }
            _items = tmpItems.ToArray();
        }

        /// <summary>
        /// Creates a RectTransform.
        /// </summary>
        /// <param name="baseItem"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static T Create<T>(RectTransform baseItem, Transform parent) where T : Component
        {
            RectTransform go = Instantiate(baseItem).GetComponent<RectTransform>();
            // Setting parent keeps the world position, so the base item's anchored position, scale
            // and rotation are copied over afterwards.
            go.transform.parent = parent;
            go.anchoredPosition3D = baseItem.anchoredPosition3D;
            go.transform.localScale = baseItem.transform.localScale;
            go.transform.localRotation = baseItem.transform.localRotation;
            T component = go.GetComponent<T>();

            // Adds the component when the copy lacks it, so a T is always returned.
            if (component == null)
            {
                component = go.gameObject.AddComponent<T>();
            }

            return component;
        }
    }
}
