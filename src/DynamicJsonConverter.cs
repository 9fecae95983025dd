/*
 * Lets JavaScriptSerializer turn JSON objects into dynamic values. Deserialize wraps each decoded
 * dictionary in a DynamicJsonObject, whose string indexer looks keys up and wraps nested
 * dictionaries as they are read, so obj["a"]["b"] works. Serializing back is not supported.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Web.Script.Serialization;
namespace TestInterface
{
    /// <summary>
    /// JavaScriptSerializer的转换器: JSON文本转为dynamic对象
    /// </summary>
    class DynamicJsonConverter : JavaScriptConverter
    {
        public override IEnumerable<Type> SupportedTypes
        {
            get { return new[] { typeof(object) }; }
        }

        public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
        {
            return new DynamicJsonObject(dictionary);
        }

        public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public class DynamicJsonObject : DynamicObject
        {
            /// <summary>
            /// Holds the very dictionary passed in, not a copy, so later changes to it show through
            /// the indexer.
            /// </summary>
            public IDictionary<string, object> _dictionary;

            public DynamicJsonObject(IDictionary<string, object> dictionary)
            {
                _dictionary = dictionary;
            }

            // obj["key"]: 没有的key为null, 嵌套的JSON对象仍为DynamicJsonObject
            public override bool TryGetIndex(GetIndexBinder binder, object[] indexes, out object result)
            {
                // A missing key leaves result null, and true is still returned so the lookup gives
                // null instead of throwing. Only the first index is read and it is cast to string,
                // so obj[0] throws InvalidCastException.
                _dictionary.TryGetValue((string)indexes[0], out result);
                if (result is IDictionary<string, object> dictionary)
                    result = new DynamicJsonObject(dictionary);
                return true;
            }
        }
    }
}
