/*
 * Stores a named lobby's list of settings, each pairing an entity key or category with a value to
 * apply. SetValueItem keeps the chosen SelectableFieldData and also a flattened ValueData copy of
 * its object, string, colour and type name, taken when Set runs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace TaldeVik.Customization
{
	
	[Serializable]
    public struct ValueData{
        [SerializeField]
        private string _fieldType;
        
        [SerializeField]
        private string _stringValue;
        
        [SerializeField]
        private UnityEngine.Object _value;
		
		[SerializeField]
		private Color _colorValue;
        
		public string FieldType { get { return _fieldType;}}
		public UnityEngine.Object ObjectValue { get { return _value;}}
		public Color Color { get{ return _colorValue;}}
		public string StringValue{ get{ return _stringValue;} }
        
        /// <summary>
        /// Copies the values at call time, so later changes to data don't show here until Set runs
        /// again.
        /// </summary>
        public void Set(SelectableFieldData data){
            _value = data.Value;
			_colorValue = data.Color;
            _stringValue = data.StringValue;
            _fieldType = data.TypeAsString;
        }

    }

    [Serializable]
	public class SetValueItem
	{
        [SerializeField]
		SelectableFieldData _selectableFieldData;
		
		[Tooltip("The item name by key or category.")]
		[SerializeField]
		private string _itemKey = string.Empty;
		
		[SerializeField]
		private ValueData _valueData = new ValueData();
		
		public SetValueItem ()
		{
			
		}
		
		/// <summary>
		/// Because ValueData is a struct, this assignment copies it. The SelectableFieldData
		/// reference isn't copied, so that field stays unset in the copy.
		/// </summary>
		public SetValueItem (SetValueItem item)
		{
			_itemKey = item._itemKey;
			_valueData = item._valueData;
		}
		
		public string Key { get { return _itemKey; }}
		public SelectableFieldData SelectableFieldData {get{ return _selectableFieldData;}}
		public ValueData ValueData {get {return _valueData;}}
		
		public void Set(string itemKey, SelectableFieldData value)
		{
			_itemKey = itemKey;
			
			_selectableFieldData = value;
			_valueData.Set(value);
		}
	}

	[Serializable]
	public class CustomSceneSettings : MonoBehaviour
	{
		[SerializeField]
		[Tooltip ("Lobby name.")]
		private string _lobbyName;

		[SerializeField]
		private List<SetValueItem> _items = new List<SetValueItem>();

		public SetValueItem[] Items {
			get {
				// Returns a new array on each call. Changing the array leaves the list alone, but
				// the SetValueItem objects in it are shared.
				return _items.ToArray();
			}
		}

		public string Name {
			get {
				return _lobbyName;
			}
		}

		public void AddItem ()
		{
			// Adds an item with an empty key and default value data.
			_items.Add (new SetValueItem ());
		}

		public void AddItem (SetValueItem item)
		{
			_items.Add (item);
		}

		public void RemoveItem (SetValueItem item)
		{
			_items.Remove (item);
		}
		
		public override string ToString ()
		{
			return _lobbyName;
		}
		
		public void Set (string name)
		{
			_lobbyName = name;
		}
	}
}
