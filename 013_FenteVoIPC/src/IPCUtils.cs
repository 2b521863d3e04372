/*
 * Converts objects to and from BinaryFormatter byte streams. ObjectToStream serializes into a new
 * MemoryStream, leaving its Position at the end. StreamToObject deserializes through
 * AllowedTypesBinder, which rejects types outside a fixed set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace FenteVo.IPC
{
    public class IPCUtils
    {
        public static void ObjectToStream(out MemoryStream outputStream, object objectToSerialize)
        {
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            outputStream = new MemoryStream();
            
            binaryFormatter.Serialize(outputStream, objectToSerialize);
        }

        public static object StreamToObject(Stream serializationStream)
        {
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            binaryFormatter.Binder = new AllowedTypesBinder();
            
            return binaryFormatter.Deserialize(serializationStream);
            
        }

        // Restricts deserialization to the message types of this library
        private sealed class AllowedTypesBinder : SerializationBinder
        {
            /// <summary>
            /// Looks up the type without throwing, then throws SerializationException if it is not
            /// found or not allowed, which aborts Deserialize.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !IsAllowedType(type))
                {
                    throw new SerializationException("Type is not allowed: " + typeName);
                }
                return type;
            }

            /// <summary>
            /// Allows arrays and List&lt;T&gt; whose element types are allowed, plus primitives,
            /// string and types from this library's assembly; e.g. List&lt;UDMUSBDevice&gt; passes,
            /// while any other generic such as Dictionary&lt;,&gt; fails.
            /// </summary>
            private static bool IsAllowedType(Type type)
            {
                if (type.IsArray)
                {
                    return IsAllowedType(type.GetElementType());
                }

                if (type.IsGenericType)
                {
                    if (type.GetGenericTypeDefinition() != typeof(List<>))
                    {
                        return false;
                    }
                    foreach (Type argument in type.GetGenericArguments())
                    {
                        if (!IsAllowedType(argument))
                        {
                            return false;
                        }
                    }
                    return true;
                }

                return type.IsPrimitive || type == typeof(string) || type.Assembly == typeof(IPCUtils).Assembly;
            }
        }
    }
}
