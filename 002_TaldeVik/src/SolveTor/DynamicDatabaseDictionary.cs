/*
 * Keyed collection of database elements that serializes as a plain list and builds a
 * string-to-element index lazily, on first lookup. Keys are each element's elementID. The abstract
 * base lets untyped code such as ReplaceChildElement get, set, index and enumerate entries without
 * knowing T.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SolveTor
{
    [Serializable]
    public abstract class DynamicDatabaseDictionaryBase : DynamicDatabaseElement
    {
        internal abstract DynamicDatabaseDictionaryElement GetElement(string id);
        internal abstract void SetElement(string id, DynamicDatabaseElement element);
        internal abstract void IndexElements();
        public abstract System.Collections.IEnumerable GetAllElementsBase();
    }

    [Serializable]
    public class DynamicDatabaseDictionary<T> : DynamicDatabaseDictionaryBase where T : DynamicDatabaseDictionaryElement, new()
    {
        [SerializeField]
        [JsonProperty]
        protected List<T> elements = new List<T>();

        /// <summary>
        /// Not serialized. After deserialization only the list is filled, and elementsIndexed is
        /// false, so the first lookup rebuilds the index.
        /// </summary>
        Dictionary<string,T> indexedElements = new Dictionary<string, T>();

        bool elementsIndexed = false;

        public T this[string id] {
            get {
                IndexElements();
                // Throws KeyNotFoundException for an unknown id; use TryGetElement or ContainsKey
                // to avoid it.
                return indexedElements[id];
            }
            set {
                // The list is updated by a linear search on elementID. A new id is appended, and
                // value.elementID is then overwritten with id so list and index agree.
                indexedElements[id] = value;
                bool replacedElementInList = false;
                for (int i = 0; i < elements.Count; i++)
                {
                    if (elements[i].elementID == id) {
                        elements[i] = value;
                        replacedElementInList = true;
                        break;
                    }
                }
                if (!replacedElementInList) {
                    elements.Add(value);
                }
                value.elementID = id;
            }
        }
        public T this[int index] {
            get {
                return elements[index];
            }
            set {
                // The replaced entry's key is kept. The new value's own elementID is left
                // unchanged, so the key and elementID can differ after this.
                string id = elements[index].elementID;
                elements[index] = value;
                indexedElements[id] = value;
            }
        }
        [JsonIgnore]
        public int Count {
            get {
                return elements.Count;
            }
        }

        public void Clear() {
            elements.Clear();
            indexedElements.Clear();
            // Clearing the flag makes the next lookup rebuild the index from the (now empty) list.
            elementsIndexed = false;
        }

        public bool ContainsKey( string key ) {
            IndexElements();
            return indexedElements.ContainsKey(key);
        }

        public bool TryGetElement( string id, out T value ) {
            IndexElements();
            return indexedElements.TryGetValue( id, out value );
        }

        public override System.Collections.IEnumerable GetAllElementsBase() {
            return elements;
        }
        public IEnumerable<T> GetAllElements() {
            return elements;
        }
        internal override void SetElement( string id, DynamicDatabaseElement element ) {
            this[id] = (T)element;
        }

        internal override DynamicDatabaseDictionaryElement GetElement( string id ) {
            return this[id];
        }

        internal override void IndexElements() {
            if ( !elementsIndexed)
            {
                // Dictionary.Add throws on a duplicate elementID in the list. In that case the
                // flag stays false and the next lookup tries again.
                indexedElements.Clear();
                foreach (T element in elements)
                {
                    indexedElements.Add(element.elementID, element);
                }
                elementsIndexed = true;
            }
        }
    }

    [Serializable]
    public abstract class DynamicDatabaseDictionaryElement : DynamicDatabaseElement
    {
        /// <summary>
        /// Subclasses decide where the id is stored; it is excluded from JSON here.
        /// </summary>
        [JsonIgnore]
        public abstract string elementID { get; set; }
    }
}
