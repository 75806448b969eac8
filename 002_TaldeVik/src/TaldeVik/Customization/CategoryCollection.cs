/*
 * Holds the scene's list of category names on one serialized component, which Instance finds or
 * creates. Names can be added, looked up and removed. Duplicates aren't rejected, so HasItem and
 * RemoveItem(string) act on the first match.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace TaldeVik.Customization
{
	public class CategoryCollection : MonoBehaviour
	{

		private static CategoryCollection _instance;
		
		[SerializeField]
		private List<string> _collection = new List<string>();
		
		public List<string> Collection {
			get {
				return _collection;
			}
		}
		
		/// <returns>The category collection.</returns>
		public static CategoryCollection Instance {
			get {
				if (_instance == null) {
					_instance = GameObject.FindObjectOfType<CategoryCollection> ();
				}
				if (_instance == null) {
					_instance = (new GameObject ("Categories")).AddComponent<CategoryCollection> ();
				}
				
				return _instance;
			}
		}
		
		
		public bool HasItem (string item)
		{
			foreach (string category in Collection) {
				
				if (item == category) {
					return true;
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Only AddItem raises this event; neither RemoveItem overload notifies listeners.
		/// </summary>
		public event EventHandler<CollectionModifiedEventArgs> CollectionModified;
		
		public void AddItem (string item)
		{
			_collection.Add (item);
			
			if (CollectionModified != null) {
				CollectionModified (this, new CollectionModifiedEventArgs(CollectionModifyTypes.Add));
			}
		}
		
		public string GetItem (int i)
		{
			return Collection [i];
		}
		
		public bool RemoveItem (string item)
		{
			return _collection.Remove (item);
		}

		public bool RemoveItem (int i)
		{
			// An index past the end returns false. A negative index isn't caught here, so RemoveAt
			// throws.
			if (i > _collection.Count - 1) {
				return false;
			}
			
			string item = _collection [i];
			_collection.RemoveAt (i);
			
			return true;
		}
	}

	public class CollectionModifiedEventArgs : EventArgs
	{
		private CollectionModifyTypes _modifyType;

		public CollectionModifiedEventArgs (CollectionModifyTypes type)
		{
			_modifyType = type;
		}

		private CollectionModifyTypes ModifyType {
			get {
				return _modifyType;
			}
		}
	}
}
