/*
 * Converts objects to JSON text and back through an intermediate tree of JsonObject and JsonArray
 * values. GetDataType sorts each type into a plain value, a list, a dictionary or a class, and
 * ToJsonObject and FromJsonObject recurse on that choice. Class members are read and written
 * through TypeCache and the ReflectionUtility extensions. FromJsonOverwrite fills an existing
 * object, so members missing from the JSON keep their values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Framework
{
    public static class Serialization
    {
        public enum DataType
        {
            Base,
            Array,
            Object,
            Class
        }
        private static Type typeString = typeof(string);
        private static Type typeEnumerable = typeof(System.Collections.Generic.IEnumerable<>);
        private static Type typeDictionary = typeof(System.Collections.Generic.IDictionary<,>);
        private static string typeEnumerableName = typeEnumerable.Name;
        private static string typeDictionaryName = typeDictionary.Name;

        private static DataType GetDataType(Type t)
        {
            // Decimal, enums and DateTime are not primitive, but they are values too.
            if (t.IsPrimitive || t == typeString || t.IsEnum || t == typeof(decimal) || t == typeof(DateTime))
                return DataType.Base;
            // A plain T[] array is an Array too.
            if (t.IsArray)
                return DataType.Array;
            // Generic types are judged by their generic definition's interfaces, and dictionary is
            // tested first because a dictionary also implements IEnumerable<>. So List<int>
            // becomes Array and Dictionary<string,int> becomes Object, while a non-generic
            // collection falls through to Class.
            if (t.IsGenericType)
            {
                Type gt = t.GetGenericTypeDefinition();
                if (gt.GetInterface(typeDictionaryName) != null)
                    return DataType.Object;
                if (gt.GetInterface(typeEnumerableName) != null)
                    return DataType.Array;
            }
            return DataType.Class;
        }

        private static object ToJsonObject(object obj)
        {
            // A null member value is written as null.
            if (obj == null)
                return null;
            Type t = obj.GetType();
            switch (GetDataType(t))
            {
                case DataType.Base:
                    // An enum is written as its number, a decimal and a DateTime as invariant text.
                    if (t.IsEnum)
                        return Convert.ToInt64(obj);
                    if (t == typeof(decimal) || t == typeof(DateTime))
                        return ((IFormattable)obj).ToString(t == typeof(DateTime) ? "o" : null, CultureInfo.InvariantCulture);
                    return obj;
                case DataType.Array:
                    {
                        var array = new JsonArray();
                        var list = (System.Collections.IEnumerable)obj;
                        foreach (var o in list)
                        {
                            array.Add(ToJsonObject(o));
                        }
                        return array;
                    }
                case DataType.Object:
                    {
                        var jsonObj = new JsonObject();
                        var dictionary = (System.Collections.IDictionary)obj;
                        var keys = dictionary.Keys;
                        foreach (var key in keys)
                        {
                            // Keys become strings through ToString; for example, int key 7 is
                            // written as "7".
                            var k = key is string ? (string)key : key.ToString();
                            jsonObj[k] = ToJsonObject(dictionary[key]);
                        }
                        return jsonObj;
                    }
                case DataType.Class:
                default:
                    {
                        var jsonObj = new JsonObject();
                        var tc = TypeCache.Get(t);
                        // Writes every public non-static field and every public property,
                        // inherited ones included, under its member name, and nested values
                        // recurse.
                        foreach (var m in tc.members)
                        {
                            if (m.IsMemberField() && !m.GetMemberFieldInfo().IsStatic)
                                jsonObj[m.Name] = ToJsonObject(m.GetMemberValue(obj));
                            else if (m.IsMemberProperty())
                                jsonObj[m.Name] = ToJsonObject(m.GetMemberValue(obj));
                        }
                        return jsonObj;
                    }
            }
        }

        private static object FromJsonObject(object obj, Type type, object instance = null)
        {
            switch (GetDataType(type))
            {
                case DataType.Base:
                    // Reverses the writing side. An enum comes from its number and a DateTime from
                    // its "o" text, with RoundtripKind so its Kind survives. Everything else,
                    // decimal included, goes through Convert.ChangeType with the invariant
                    // culture, for example "1.5" to 1.5m.
                    if (type.IsEnum)
                        return Enum.ToObject(type, obj);
                    if (type == typeof(DateTime))
                        return DateTime.Parse((string)obj, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                    return Convert.ChangeType(obj, type, CultureInfo.InvariantCulture);
                case DataType.Array:
                    {
                        // A plain array is read as a list of its element type, then copied.
                        if (type.IsArray)
                        {
                            // Recursion into a List of the element type does the parsing. For
                            // example, an int[] is first read into a List<int> of n items and then
                            // copied into a new int[n].
                            var items = (System.Collections.IList)FromJsonObject(obj, typeof(List<>).MakeGenericType(type.GetElementType()));
                            var result = Array.CreateInstance(type.GetElementType(), items.Count);
                            items.CopyTo(result, 0);
                            return result;
                        }
                        // A list passed in by the caller keeps its items and gets the parsed ones
                        // appended; otherwise a new list is created.
                        var des = instance == null ? Activator.CreateInstance(type) : instance;
                        var array = (JsonArray)obj;
                        // A JSON null casts to a null JsonArray and leaves the list empty.
                        if (array != null)
                        {
                            var list = (System.Collections.IList)des;
                            var typeArgs = type.GetGenericArguments();
                            Type at = typeArgs[0];
                            // Each element is converted to the list's first generic argument; for
                            // example, each item of a List<MyClass> goes through the Class case.
                            for (int i = 0, len = array.Count; i < len; ++i)
                            {
                                var item = FromJsonObject(array[i], at);
                                list.Add(item);
                            }
                        }
                        return des;
                    }
                case DataType.Object:
                    {
                        var des = instance == null ? Activator.CreateInstance(type) : instance;
                        var jsonObj = (JsonObject)obj;
                        if (jsonObj != null)
                        {
                            var dictionary = (System.Collections.IDictionary)des;
                            var typeArgs = type.GetGenericArguments();
                            // Values are converted to the second generic argument, while keys are
                            // stored as the JSON key strings without conversion.
                            Type vt = typeArgs[1];
                            foreach (var item in jsonObj)
                            {
                                var value = FromJsonObject(item.Value, vt);
                                dictionary[item.Key] = value;
                            }
                        }
                        return des;
                    }
                case DataType.Class:
                default:
                    {
                        var des = instance == null ? Activator.CreateInstance(type) : instance;
                        var jsonObj = (JsonObject)obj;
                        if (jsonObj != null)
                        {
                            var tc = TypeCache.Get(type);
                            foreach (var item in jsonObj)
                            {
                                // JSON keys are matched to members by exact name. Unknown keys,
                                // static fields, read-only properties and methods are skipped, and
                                // members absent from the JSON keep the values the object already
                                // had.
                                var m = tc.GetMember(item.Key);
                                if (m == null)
                                    continue;
                                if (m.IsMemberField())
                                {
                                    if (m.GetMemberFieldInfo().IsStatic)
                                        continue;
                                }
                                else if (!m.IsMemberProperty() || !m.GetMemberPropertyInfo().CanWrite)
                                    continue;
                                // A nested member gets a new object from Activator.CreateInstance,
                                // which needs a parameterless constructor, because no instance is
                                // passed down.
                                var value = FromJsonObject(item.Value, m.GetMemberType());
                                m.SetMemberValue(value, des);
                            }
                        }
                        return des;
                    }
            }
        }

        /// <summary>
        /// The text is whatever ToString gives for the built tree.
        /// </summary>
        public static string ToJson(object obj)
        {
            var jsonObj = ToJsonObject(obj);
            return jsonObj.ToString();
        }

        public static object FromJson(string json, Type type)
        {
            JsonObject jsonObj = JSON.DeserializeObject<JsonObject>(json);
            return FromJsonObject(jsonObj, type);
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            // Passing the object itself as the instance makes the top level fill it in place
            // instead of creating a new one.
            JsonObject jsonObj = JSON.DeserializeObject<JsonObject>(json);
            FromJsonObject(jsonObj, objectToOverwrite.GetType(), objectToOverwrite);
        }
    }
}
