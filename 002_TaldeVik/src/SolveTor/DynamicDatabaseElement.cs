/*
 * Base of a tree of database nodes, each addressed by a "|"-separated path of field names and
 * dictionary keys. UpdateHierarchy walks fields by reflection, links each child's parent and
 * fieldName, and recomputes address and type. ReplaceChildElement uses an element's address to
 * walk down from this node and put the element in place, creating missing intermediate nodes.
 */
using System;
using System.Reflection;
using UnityEngine;
using Newtonsoft.Json;

namespace SolveTor
{
    [Serializable]
    public abstract class DynamicDatabaseElement
    {
        [JsonProperty]
        [HideInInspector]
        public string address;

        [JsonProperty]
        [HideInInspector]
        protected string type;

        [JsonIgnore]
        [HideInInspector]
        internal string fieldName;

        [HideInInspector]
        [JsonIgnore]
        internal DynamicDatabaseElement parent;


        public virtual void UpdateHierarchy() {
            // The address is set before visiting children, because each child builds its address
            // from this one. Public and non-public fields are visited, and the parent field is
            // skipped so the walk never climbs back up. Dictionary entries sit inside a List
            // field, so they are not reached by this loop.
            EstablishAddress();
            FieldInfo[] fields = this.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            foreach (FieldInfo field in fields)
            {
                if (field.GetValue(this) is DynamicDatabaseElement && field.Name != "parent")
                {
                    DynamicDatabaseElement child = (DynamicDatabaseElement)field.GetValue(this);
                    child.parent = this;
                    child.fieldName = field.Name;
                    child.UpdateHierarchy();
                }
            }
        }

        protected virtual void EstablishAddress() {
            // For example, parent address "root" and fieldName "games" give "root|games". This
            // base version needs parent set, so a root node must override it. type gets the full
            // type name that DeserializeJob later looks up.
            address = parent.address + "|" + fieldName;
            type = this.GetType().ToString();
        }

        public void ReplaceChildElement( DynamicDatabaseElement element ) {
            if (element is DynamicDatabaseDictionaryBase) {
                ((DynamicDatabaseDictionaryBase)element).IndexElements();
            }
            // Segment 0 is this node's own name and is skipped; the last segment names the slot.
            // For example, "root|games|g42" walks into field games and then stores the element
            // under key "g42".
            string[] elementAddress = element.address.Split('|');
            DynamicDatabaseElement currentElement = this;
            for (int i = 1; i < elementAddress.Length - 1; i++)
            {
                if (currentElement is DynamicDatabaseDictionaryBase) {
                    // Dictionary lookups are not created when missing; GetElement throws for an
                    // unknown key.
                    currentElement = ((DynamicDatabaseDictionaryBase)currentElement).GetElement(elementAddress[i]);
                }
                else {
                    FieldInfo field = currentElement.GetType().GetField(elementAddress[i]);
                    DynamicDatabaseElement previousElement = currentElement;
                    currentElement = (DynamicDatabaseElement)field.GetValue( currentElement );
                    if (currentElement == null) {
                        // A null intermediate field is filled with a new instance from its
                        // parameterless constructor, so the path exists for later steps.
                        currentElement = (DynamicDatabaseElement)Activator.CreateInstance(field.FieldType);
                        field.SetValue( previousElement, currentElement );
                    }
                }
            }
            if (currentElement is DynamicDatabaseDictionaryBase) {
                ((DynamicDatabaseDictionaryBase)currentElement).SetElement(elementAddress[elementAddress.Length - 1], (DynamicDatabaseDictionaryElement)element);
            }
            else {
                // GetField without binding flags finds only public fields, so the target slot must
                // be public.
                FieldInfo field = currentElement.GetType().GetField(elementAddress[elementAddress.Length - 1]);
                field.SetValue( currentElement, element );
            }
        }
    }
}
