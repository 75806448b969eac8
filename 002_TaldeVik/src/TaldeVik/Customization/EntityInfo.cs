/*
 * Gives a GameObject a key and a list of categories and registers it with the EntityManager in
 * Awake. Key changes go through Set, which raises the static ValueChanged event so the manager can
 * move the entry. Receive<T> forwards a value to every component on the same object that
 * implements IReceiver<T>; this is how values reach TextEntity, RendererEntity and the others.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TaldeVik.Customization
{
	public sealed class EntityInfo : MonoBehaviour, ICategorizable, IEntity, IKeyable, IReceiver
	{
        public static Action<EntityInfo> EntityCreated;
        /// <summary>
        /// The event is static, so one subscriber such as the EntityManager hears renames from
        /// every EntityInfo.
        /// </summary>
        public static event EventHandler<RenameEventArgs<IEntity>> ValueChanged;

        

        [SerializeField]
		[Tooltip ("Unique Identifier for this object")]
		private string _key = string.Empty;
		
		[SerializeField]
		[Tooltip ("Collection of categories")]
		private List<string> _categories = new List<string> ();
		
		#region IEntity Properties
		
        /// <summary>
        /// A unique name/identifier for this object.
        /// </summary>
		public string Key {
			get {
				return _key;
			}
		}

        /// <summary>
        /// Categories in string format where each category is separated by a comma.
        /// </summary>
		public string CategoriesString {
			get {
				// Joins the names with a trailing comma and then cuts the last one off.
				// ["red","big"] becomes "red,big", and an empty list gives an empty string.
				string categoriesText = string.Empty;
				
				foreach (string category in _categories) {
					categoriesText += (category + ",");
				}
				
				if (categoriesText.Length > 0) {
					categoriesText = categoriesText.Remove (categoriesText.Length - 1);
				}
				
				return categoriesText;
			}
		}

        /// <summary>
        /// Array of categories that this object is associated with.
        /// </summary>
		public string[] Categories {
			get {
				return _categories.ToArray ();
			}
		}
		
		#endregion
		
		private void Awake ()
		{
			// An object whose key is still empty here is held as unmapped until its key is set.
			EntityManager.Instance.Add (this);
		}

        /// <summary>
        /// Adds a category.
        /// </summary>
        /// <param name="category">Category.</param>
		public void AddCategory (string category)
		{
			// Raises no event, so this call doesn't change the manager's category index.
			if (!_categories.Contains (category)) {
				_categories.Add (category);
			}
		}

        /// <summary>
        /// Removes the category.
        /// </summary>
        /// <returns><c>true</c>, if category was removed, <c>false</c> otherwise.</returns>
        /// <param name="category">Category.</param>
		public bool RemoveCategory (string category)
		{
			return _categories.Remove (category);
		}

        /// <summary>
        /// Set the specified Key. Returns false if key already exists
        /// </summary>
        /// <returns><c>true</c>, if set was successful, <c>false</c> otherwise.</returns>
        /// <param name="key">Key.</param>
		public bool Set (string key)
		{
			// Refuses any key the manager already holds, including this object's own current key,
			// so setting the same key twice returns false.
			if (EntityManager.Instance.HasItem (key)) {
				return false;
			}
			
			if (_key != key) {
				// Listeners run before _key is assigned, so Key read inside a handler still gives
				// the old value; the new one is in NewName.
				if (ValueChanged != null) {
                    ValueChanged(this, new RenameEventArgs<IEntity>(this, _key, key, "Key"));
				}
			}
			
			_key = key;
			
			return true;
		}

        /// <summary>
        /// Determines whether this instance is categorized by the specified category.
        /// </summary>
        /// <returns><c>true</c> if this instance is categorized as the specified category; otherwise, <c>false</c>.</returns>
        /// <param name="category">Category.</param>
		public bool IsCategorizedAs (string category)
		{
			foreach (string ownCategory in Categories) {
				if (ownCategory == category) {
					return true;
				}
			}
			
			return false;
		}

        /// <summary>
        /// Receive the specified item.
        /// </summary>
        /// <param name="item">Item.</param>
		public void Receive<T>(T item)
		{
			// With no matching components nothing happens. Receive<Material>, for example, reaches
			// both an ImageEntity and a RendererEntity on the same object.
			foreach(IReceiver<T> receiver in GetComponents<IReceiver<T>>())
			{
				receiver.Receive(item);
			}
		}
	}
}
