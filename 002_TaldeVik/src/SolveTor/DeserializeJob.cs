/*
 * Turns JSON text into a List of DynamicDatabaseElement inside the ThreadFunction override; the
 * constructor calls Start, so the work begins as soon as the job is created. Each element's
 * concrete type is found by its "type" property, which must be a full type name from the assembly
 * that defines DynamicDatabaseElement. This matches what EstablishAddress writes. The root is
 * either one element or an object whose property values are each one element.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Newtonsoft.Json.Linq;

namespace SolveTor
{
    public class DeserializeJob : ThreadedJob
    {
        string jsonText;

        public DeserializeJob( string json ) {
            jsonText = json;
            Start();
        }

        public object output { get; set; }

        protected override void ThreadFunction() {
            try {
                List<DynamicDatabaseElement> elements = new List<DynamicDatabaseElement>();

                JObject root = (JObject) JsonConvert.DeserializeObject( jsonText );

                System.Action<JToken> processElement = delegate (JToken elementToken) {
                string typeName = elementToken.Value<string>("type");
                    Type t = typeof(DynamicDatabaseElement).Assembly.GetType(typeName);
                    JsonSerializer serializer = new JsonSerializer();
                    DynamicDatabaseElement element = (DynamicDatabaseElement) serializer.Deserialize(new JTokenReader(elementToken), t);
                    elements.Add(element);
                };

                if (root["type"] != null) {
                    processElement(root);
                }
                else {
                    foreach (JToken child in root.Children())
                    {
                        // Each child of the root object is a property, and First takes its value.
                        // For example, in {"a":{...},"b":{...}} the objects under a and b are
                        // processed.
                        processElement(child.First);
                    }
                }

                // output is assigned only after every element parses. If an exception occurs, it
                // is logged and output keeps its earlier value, which is null if it was never set.
                output = elements;
            }
            catch(Exception e) {
                Debug.LogError("DeserializeJob Exception: " + e);
            }
        }
    }
}
