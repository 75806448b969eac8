/*
 * Abstract base for entities that aren't components. It holds a serialized key and a
 * comma-separated category string, which Categories splits into an array.
 */
using UnityEngine;
using System;

namespace TaldeVik.Customization
{
	/// <summary>
	/// Base abstract definition of an Entity. 
	/// </summary>
	public abstract class Entity : ICategorizable, IEntity, IKeyable 
	{		
		public const string CATEGORY_SEPARATOR = ",";
		[SerializeField]
		private string _key;
		
		[SerializeField]
		private string _categories;

		private string[] categoriesList;
		
		public abstract void Receive (string itemName);
		
		public abstract void Receive (UnityEngine.Object unityObject);
		
		public string Key{ get { return _key; }}
		public string[] Categories{ 
			get { 
				// The string is split once and cached, so later changes to _categories aren't
				// seen. "a,,b" gives ["a","b"] because empty entries are dropped.
				if(categoriesList == null)
				{
					categoriesList = _categories.Split(CATEGORY_SEPARATOR.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
				}
				
				return categoriesList; 
			}
		}
		
		public bool IsCategorizedAs (string category)
		{
			foreach (string ownCategory in Categories) {
				if (ownCategory == category) {
					return true;
				}
			}
			
			return false;
		}
	}
}
