/*
 * Keeps a scene-wide index of entities, by key and by category, built from what EntityInfo
 * components register. An entity with no key waits in a pending list, and that list is retried at
 * the start of each lookup, so a key set after registration still gets indexed. Key renames reach
 * the index through the static EntityInfo.ValueChanged event, which the manager subscribes to in
 * Awake. Instance finds or creates the one manager on first access.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace TaldeVik.Customization
{
		
	public class EntityManager : MonoBehaviour
	{
		private static EntityManager _instance;
		/// <summary>
		/// Returns the first manager found in the scene, or creates a GameObject named "Entity
		/// Manager" that holds one. The result is cached until that object is destroyed, because
		/// Unity's null check then treats the cached reference as null.
		/// </summary>
		public static EntityManager Instance {
			get  {
				if(_instance == null)
				{
					_instance = GameObject.FindObjectOfType<EntityManager>();
					
					if(_instance == null)
					{
						_instance = (new GameObject("Entity Manager")).AddComponent<EntityManager>();
					}
				}
				
				return _instance;
			}
        }

        /// <summary>
        /// Entities that registered while their key was empty; AddUnmappedToDictionary retries
        /// them.
        /// </summary>
        private List<IEntity> _unmappedEntities = new List<IEntity>();

        private Dictionary<string, IEntity> _entities = new Dictionary<string, IEntity>();
        /// <summary>
        /// Maps a category name to a key-to-entity dictionary; an entity appears once under each of
        /// its categories.
        /// </summary>
        private Dictionary<string, Dictionary<string, IEntity>> _categorizedEntities = new Dictionary<string, Dictionary<string, IEntity>>();
		
		private void Awake ()
		{
			EntityInfo.ValueChanged += OnEntityInfoChange;
		}
		
		private void OnDestroy ()
		{
			EntityInfo.ValueChanged -= OnEntityInfoChange;
		}
		
		//method to be triggered when an EntityInfo object has been renamed
		private void OnEntityInfoChange (object sender, RenameEventArgs<IEntity> e)
		{
			Debug.Log("On Entity Info Change. Field Name: " + e.FieldName);
			if(e.FieldName == "Key")
			{
				Debug.Log("Field Name: Key");
				// Moves the entry from the old key to the new one. EntityInfo assigns its key after
				// this event, so Key still gives the old value here; the new one is NewName.
				_entities.Remove(e.OldName);
				_entities.Add(e.NewName, e.Item);
				foreach(string category in e.Item.Categories)
				{
					if(!_categorizedEntities.ContainsKey(category))
						_categorizedEntities.Add(category, new Dictionary<string, IEntity>());
					_categorizedEntities[category].Remove(e.OldName);
					_categorizedEntities[category].Add(e.NewName, e.Item);
				}
			}
			else if (e.FieldName == "Categories")
			{
				Debug.Log("Field Name: Categories");
				string[] oldCategories = e.OldName.Split(",".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
				
				foreach(string category in oldCategories)
				{
					if(_categorizedEntities.ContainsKey(category))
						_categorizedEntities[category].Remove(e.Item.Key);
				}
				CategorizeItem(e.Item);
			}
		}

		/// <summary>
		/// Clears all entities, categories and unmapped entities.
		/// </summary>
		public void ClearAll ()
		{
			_entities.Clear();
			_categorizedEntities.Clear();
			_unmappedEntities.Clear();
		}
		
		/// <summary>
		/// Gets an IEntity object with the specified key.
		/// </summary>
		/// <param name="key">Key.</param>
		public T GetItem<T> (string key)
		{
			AddUnmappedToDictionary();

            // A missing key and an entity that isn't a T both end here and return default(T), so
            // callers can't tell the two cases apart.
            try{
                return (T)_entities[key];
            }
            catch {
                return default(T);
            }
		}
		
		/// <summary>
		/// Gets all IEntity objects.
		/// </summary>
		/// <returns>The items.</returns>
		public IEnumerable<T> GetItems <T> ()
		{
			// Because this is an iterator, this line runs on the first MoveNext and not when
			// GetItems is called.
			AddUnmappedToDictionary();

			foreach(string key in _entities.Keys)
			{
                T val = default(T);

                try
                {
                    val = (T)_entities[key];
                }
                catch { }

                // Unlike the category overload, this yields entities that fail the cast as
                // default(T) instead of skipping them.
                yield return val;

			}
		}

		/// <summary>
		/// Gets all IEntity objects by category.
		/// </summary>
		/// <returns>The items.</returns>
		public IEnumerable<T> GetItems <T>(string category)
		{
			AddUnmappedToDictionary();
			
			if(_categorizedEntities.ContainsKey(category))
			{
				foreach(string key in _categorizedEntities[category].Keys)
				{
					IEntity item = _categorizedEntities[category][key];

                    T val = default(T);

                    try
                    {
                        val = (T)item;
                    }
                    catch { }

                    if (val != null)
                    {
                        yield return val;
                    }
				}
			}
		}

		/// <summary>
		/// Gets all categories.
		/// </summary>
		/// <returns>The category list.</returns>
		public IEnumerable<string> GetCategoryList ()
		{
			// Pending unmapped entities aren't flushed here, so their categories are missing until
			// some GetItem or GetItems call runs.
			foreach (string category in _categorizedEntities.Keys) {
				yield return category;
			}
		}
		
		/// <summary>
		/// Add the specified entity.
		/// </summary>
		/// <param name="item">Item.</param>
		public void Add (IEntity item)
		{
			// A null or empty key parks the item as unmapped instead of indexing it.
			if (string.IsNullOrEmpty (item.Key)) {
				_unmappedEntities.Add (item);
				return;
			}
			
			if (!_entities.ContainsKey (item.Key)) {
				_entities.Add (item.Key, item);
				CategorizeItem(item);
			} else {
				// The second item with the same key is dropped. It is also taken off the pending
				// list, so it is never retried.
				Debug.LogWarning ("An item with the key '" + item.Key + "'already exists. Removing item from list.");
				_unmappedEntities.Remove (item);
			}
		}

		/// <summary>
		/// Determines if an item exists with the specified key.
		/// </summary>
		public bool HasItem (string key)
		{
			return _entities.ContainsKey (key);
		}
		
		private void CategorizeItem (IEntity item)
		{
			foreach (string category in item.Categories) {
				
				if (!_categorizedEntities.ContainsKey (category)) {
					_categorizedEntities.Add (category, new Dictionary<string,IEntity> ());
				}
				
				// Dictionary.Add throws ArgumentException if the item lists the same category
				// twice, because its key would be added to that category again.
				_categorizedEntities [category].Add (item.Key, item);
			}
		}
		
		private void AddUnmappedToDictionary ()
		{
			// The list is copied and cleared first because Add puts items that still have no key
			// back into it; iterating the list directly while Add changes it would throw.
			IEntity[] pending = _unmappedEntities.ToArray();
			_unmappedEntities.Clear();

			foreach (IEntity item in pending) {
				Add (item);
			}
		}
	}
}
