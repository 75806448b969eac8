/*
 * Writes an object graph as JSON text using reflection, with depth limits that stop it from
 * descending forever. Reflect starts Recurse at depth 0. Recurse raises the depth and dispatches
 * on the runtime type: strings, primitives, registered converters, enums, dictionaries,
 * enumerables, structs and classes each have a branch. For classes, ReflectObject writes the
 * public instance fields and readable properties, calling back into Recurse for nested values.
 * Past the limits, nested objects are written as "{}" and collections as empty arrays, which also
 * stops reference cycles. All calls share one static converter table that Add fills.
 */
using System;
using System.Text;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;

namespace cydarel.proto.utils
{
    public static class JsonReflector
    {
        /// <summary>
        /// Add in the given type converter
        /// </summary>
        /// <param name="type">Type.</param>
        /// <param name="converter">Converter.</param>
        public static void Add( Type type, JsonSerialiser converter )
        {
            // A converter only ever applies to types that are neither string nor primitive,
            // because Recurse checks those first.
            mConverters.Add( type, converter );
        }
        /// <summary>
        /// Static, so a converter added once applies to every later Reflect call.
        /// </summary>
        static JsonTypeConverters mConverters = new JsonTypeConverters();

        /// <summary>
        /// Reflects a complex structure into a json string
        /// </summary>
        /// <param name="obj">Obj.</param>
        public static string Reflect( object obj )
        {
            JsonBuilder jsonBuilder = new JsonBuilder();

            // Starting at depth 0 means the top-level value is handled at depth 1, because Recurse
            // increments before writing.
            Recurse( obj, jsonBuilder, 0 );

            return jsonBuilder.GetString();
        }

        /// <summary>
        /// Crude json object serialiser
        /// </summary>
        /// <param name="obj">Object.</param>
        /// <param name="json">Json string builder.</param>
        public static void ReflectObject( object obj, JsonBuilder json, int depth = 0 ) 
        {
            // obj must not be null: GetType on null throws. Recurse only calls this with non-null
            // objects.
            Type type = obj.GetType();

            json.BeginObject();

            // Output fields based on primitive types
            // Recurse through any others

            // Fields
            FieldInfo[] fields = type.GetFields( BindingFlags.Public | BindingFlags.Instance );

            foreach( FieldInfo info in fields )
            {
                object fieldval = info.GetValue( obj );
                Type fieldType = info.FieldType;

                // Primitive and string fields go straight through SerialiseValueType, not through
                // Recurse, so registered converters never apply to them.
                if( fieldType.IsPrimitive || fieldType == typeof( string ) )
                {
                    json.Name( info.Name );
                    json.Value( JsonTypeConverters.SerialiseValueType( fieldval ) );
                }
                else
                {
                    json.Name( info.Name );
                    // Depth trace for a top-level object: Recurse sets depth 1, so its nested
                    // class fields recurse to depth 2, and at depth 2 the fields of those nested
                    // objects are written as "{}".
                    if( depth <= 1 )
                    {
                        Recurse( fieldval, json, depth );
                    }
                    else
                    {
                        // This is to stop an exception if depth exceeds 1
                        json.Value( "{}" );
                    }
                }
            }

            // Properties
            PropertyInfo[] properties = type.GetProperties();

            foreach( PropertyInfo info in properties )
            {
                if( !info.CanRead )
                {
                    // Write only properties not supported
                    continue;
                }

                try
                {
                    // Are we an obsolete property
                    object[] obsoletes = info.GetCustomAttributes(typeof( ObsoleteAttribute ), true );

                    // Obsolete properties are left out of the output entirely.
                    if( obsoletes.Length > 0)
                    {
                        // Filter them out as they might through exceptions
                        continue;
                    }

                    object propval = info.GetValue(obj, null);
                    Type propType = info.PropertyType;

                    if( propType.IsPrimitive || propType == typeof( string ) )
                    {
                        json.Name( info.Name );
                        json.Value( JsonTypeConverters.SerialiseValueType( propval ) );
                    }
                    else if(depth <= 1)
                    {
                        json.Name( info.Name );
                        if(depth <= 1)
                        {
                            Recurse( propval, json, depth );
                        }
                        else
                        {
                            // This is to stop an exception if depth exceeds 1
                            json.Value( "{}" );
                        }
                    }
                }
                catch(Exception)
                {
                    // Fail to read properties that fail to be gotten
                }
            }

            json.EndObject();
        }

        static void Recurse( object obj, JsonBuilder json, int depth )
        {
            // Check if we are a null object
            if( obj == null )
            {
                // null is written before the depth is raised, so a null value never counts toward
                // the depth limits.
                json.Value( "null" );
                return;
            }

            depth++;
            Type type = obj.GetType();

            // Can we find a type converter
            if( type == typeof( string ) )
            {
                json.Value( JsonTypeConverters.EscapedString( obj as string ) );
            }
            else if( type.IsPrimitive )
            {
                if(type == typeof(bool))
                {
                    // bool.ToString gives "True" or "False", so it is lowercased to the JSON
                    // literals true and false.
                    json.Value( obj.ToString().ToLower() );
                }
                else if(type == typeof(char))
                {
                    json.Value(JsonTypeConverters.EscapedString(obj.ToString()));
                }
                else
                {
                    // Other numeric primitives are written as their ToString text.
                    json.Value( obj.ToString() );
                }
            }
            else if( mConverters.HasOverride( type ) )
            {
                json.Value( mConverters.Serialise( obj ) );
            }
            else if( type.IsEnum )
            {
                // An enum is written from its member name, not its numeric value.
                json.Value( JsonTypeConverters.EscapedString( Enum.GetName( type, obj ) ));
            }
            else if( type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                json.BeginObject();

                IDictionary dictionary = obj as IDictionary;

                foreach(object key in dictionary.Keys)
                {
                    json.Name( key.ToString() );

                    if(depth <= 2)
                    {
                        Recurse( dictionary[key], json, depth );
                    }
                    else
                    {
                        // This is to prevent exceptions if writing too deep
                        json.Value( "{}" );
                    }
                }

                json.EndObject();
            }
            else if( typeof( IEnumerable ).IsAssignableFrom( type ) )
            {
                // A collection
                json.BeginArray();

                // Stop export at a certain depth
                if( depth <= 2 )
                {
                    foreach( object o in ( obj as IEnumerable ) )
                    {
                        Recurse( o, json, depth );
                    }
                }

                json.EndArray();
            }
            else if( type.IsArray )
            {
                // An array
                json.BeginArray();

                // Stop export at a certain depth
                if( depth <= 2 && type.GetArrayRank() == 1 )
                {
                    foreach( object o in ( obj as Array ) )
                    {
                        Recurse( o, json, depth );
                    }
                }

                json.EndArray();
            }
            else if( type.IsValueType )
            {
                // Value type
                json.BeginObject();

                FieldInfo[] fields = type.GetFields( BindingFlags.Public | BindingFlags.Instance );

                foreach( FieldInfo info in fields )
                {
                    object fieldval = info.GetValue( obj );
                    json.Name( info.Name );
                    json.Value( JsonTypeConverters.SerialiseValueType( fieldval ) );
                }

                json.EndObject();
            }
            // Test if we are a class and can be reflected
            else if( type.IsClass )
            {
                // Classes are passed on with the raised depth, which ReflectObject uses for its
                // own limits.
                ReflectObject( obj, json, depth );
            }
            else
            {
                json.Value( "null" );
            }
        }
    }

    /// <summary>
    /// Base type for converters registered through Add. Convert turns a single value into its JSON
    /// text.
    /// </summary>
    public abstract class JsonSerialiser
    {
        public abstract string Convert( object o );
    }

    public class SerialiseBool : JsonSerialiser
    {
        public override string Convert( object o )
        {
            // The argument must be a boxed bool, or the cast throws InvalidCastException.
            return (bool)o ? "true" : "false";
        }
    }

    public class SerialiseInt : JsonSerialiser
    {
        public override string Convert( object o )
        {
            // Unboxing requires exactly an int, so a boxed long, short or enum value throws
            // InvalidCastException.
            return ((int)o).ToString();
        }
    }
} // namespace cydarel.proto.utils
