/*
 * Abstract holder for a value chosen for a key or category: an object reference, a string or a
 * colour, plus a type name that subclasses supply. ValueData.Set copies these values.
 * _keyOrCategory and _entities have no SerializeField, so Unity doesn't save them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace TaldeVik.Customization
{
	/// <summary>
	/// Selectable field data base.
	/// </summary>
	[Serializable]
	public abstract class SelectableFieldData
	{
        
		
		protected string _keyOrCategory;

		[SerializeField]
		protected UnityEngine.Object _value;

		[SerializeField]
		protected string _stringValue;

		[SerializeField]
		protected Color _colorValue;

		protected List<IEntity> _entities = new List<IEntity> ();
		
		
		public abstract string TypeAsString { get; }
		
		public UnityEngine.Object Value {get {return _value;}}
		public Color Color {get{ return _colorValue;}}
		public string StringValue {get{ return _stringValue;}}
		
		public abstract void Set ();
	}	
}
