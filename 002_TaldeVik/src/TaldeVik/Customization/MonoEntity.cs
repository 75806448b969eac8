/*
 * Base for entity components. RequireComponent adds an EntityInfo, and Key and Categories are read
 * from it on every access, so renames show up at once.
 */
using UnityEngine;

namespace TaldeVik.Customization
{
	[RequireComponent (typeof(EntityInfo))]
	public abstract class MonoEntity : MonoBehaviour
	{
		public EntityInfo EntityInfoComponent {
			get {
				return GetComponent<EntityInfo> ();
			}
		}
		
		public string Key {
			get {
				return GetComponent<EntityInfo> ().Key;
			}
		}
		
		public string[] Categories {
			get {
				return GetComponent<EntityInfo> ().Categories;
			}
		}
		
		public MonoEntity[] GetAttachedEntities () 
        {
			return GetComponents<MonoEntity> ();
		}
	}
}
