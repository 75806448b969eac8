/*
 * Carries the changed item, its old and new values and the name of the changed field.
 */
using System;

namespace TaldeVik.Customization
{
		
	public class RenameEventArgs<T> : EventArgs
	{
		private T _item;
		
		private string _oldName, _newName, _fieldName;
		
		/// <summary>
		/// fieldName defaults to empty. EntityManager acts only on "Key" or "Categories", so any
		/// other field name is only logged.
		/// </summary>
		public RenameEventArgs (T obj, string oldName, string newName, string fieldName = "")
		{
			_item = obj;	
			_oldName = oldName;
			_newName = newName;
			_fieldName = fieldName;
		}
		
		public T Item {
			get {
				return _item;
			}
		}

		public string OldName {
			get {
				return _oldName;
			}
		}
		
		public string NewName {
			get {
				return _newName;
			}
		}
		
		public string FieldName {
			get {
				return _fieldName;
			}
		}
	}
}
