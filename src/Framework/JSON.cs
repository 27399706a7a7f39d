/*
 * Reads and writes JSON text. Parsing threads one index by ref through ParseValue, which looks at
 * the next non-space character and hands off to the object, array, string or number parser. Each
 * parser leaves the index just past what it read, with Expect and Next consuming the punctuation
 * between. Serializing recurses through SerializeValue into one StringBuilder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;

namespace Framework
{
    /// <summary>
    /// Parses JSON text into JsonObject, JsonArray, string, long (integers), double, bool and
    /// null, and writes objects as JSON text (other classes by their public fields).
    /// </summary>
    public static class JSON
    {
        /// <summary>
        /// The whole string must be one value with only whitespace after it, so "{} x" throws. An
        /// empty string also throws, because ParseValue finds nothing.
        /// </summary>
        public static object DeserializeObject(string json)
        {
            int index = 0;
            object obj = ParseValue(json, ref index);
            EatWhitespace(json, ref index);
            if (index != json.Length)
                throw new SerializationException("Invalid JSON string");
            return obj;
        }

        /// <summary>
        /// This is a plain cast of the parsed value, so T must be the type the parser makes.
        /// DeserializeObject&lt;long&gt;("5") works, but DeserializeObject&lt;int&gt;("5") throws
        /// InvalidCastException because the 5 is a boxed long.
        /// </summary>
        public static T DeserializeObject<T>(string json)
        {
            return (T)DeserializeObject(json);
        }

        public static string SerializeObject(object json)
        {
            StringBuilder builder = new StringBuilder();
            SerializeValue(json, builder);
            return builder.ToString();
        }

        #region Parse

        static void EatWhitespace(string json, ref int index)
        {
            while (index < json.Length && char.IsWhiteSpace(json[index]))
                index++;
        }

        static void Expect(string json, ref int index, char c)
        {
            EatWhitespace(json, ref index);
            if (index >= json.Length || json[index] != c)
                throw new SerializationException("Invalid JSON string");
            index++;
        }

        /// <summary>
        /// Unlike Expect, the character is optional: Next returns false and leaves the index on the
        /// non-space character when c is absent. The loops use it to decide whether another item
        /// follows.
        /// </summary>
        static bool Next(string json, ref int index, char c)
        {
            EatWhitespace(json, ref index);
            if (index < json.Length && json[index] == c)
            {
                index++;
                return true;
            }
            return false;
        }

        static object ParseValue(string json, ref int index)
        {
            EatWhitespace(json, ref index);
            if (index >= json.Length)
                throw new SerializationException("Invalid JSON string");
            char c = json[index];
            if (c == '{')
                return ParseObject(json, ref index);
            if (c == '[')
                return ParseArray(json, ref index);
            if (c == '"')
                return ParseString(json, ref index);
            // Only a leading '-' or digit starts a number. A '+' or '.' at the start falls through
            // to the throw.
            if (c == '-' || char.IsDigit(c))
                return ParseNumber(json, ref index);
            foreach (string word in new string[] { "true", "false", "null" })
            {
                // Only the word's length of text is compared, so "trueX" matches true here. The
                // stray X is then caught by the caller's next check.
                if (string.CompareOrdinal(json, index, word, 0, word.Length) == 0)
                {
                    index += word.Length;
                    return word == "null" ? null : (object)(word == "true");
                }
            }
            throw new SerializationException("Invalid JSON string");
        }

        static JsonObject ParseObject(string json, ref int index)
        {
            JsonObject obj = new JsonObject();
            // This steps past the '{' that ParseValue saw, so "{}" and "{ }" return an empty
            // object at once.
            index++;
            if (Next(json, ref index, '}'))
                return obj;
            do
            {
                // ParseString does not skip whitespace itself, so it is skipped here before the
                // key's quote. A trailing comma, as in {"a":1,}, sends '}' to ParseString, which
                // throws.
                EatWhitespace(json, ref index);
                string key = ParseString(json, ref index);
                Expect(json, ref index, ':');
                obj[key] = ParseValue(json, ref index);
            } while (Next(json, ref index, ','));
            Expect(json, ref index, '}');
            return obj;
        }

        static JsonArray ParseArray(string json, ref int index)
        {
            JsonArray array = new JsonArray();
            index++;
            if (Next(json, ref index, ']'))
                return array;
            do
            {
                // In "[1,]" the value after the comma is ']', which ParseValue rejects.
                array.Add(ParseValue(json, ref index));
            } while (Next(json, ref index, ','));
            Expect(json, ref index, ']');
            return array;
        }

        /// <summary>
        /// Expects the index on the opening quote and returns with it just past the closing quote.
        /// Escapes are decoded into the builder as they are met.
        /// </summary>
        static string ParseString(string json, ref int index)
        {
            if (index >= json.Length || json[index] != '"')
                throw new SerializationException("Invalid JSON string");
            StringBuilder s = new StringBuilder();
            index++;
            while (index < json.Length)
            {
                char c = json[index++];
                if (c == '"')
                    return s.ToString();
                if (c != '\\')
                {
                    s.Append(c);
                    continue;
                }
                // A backslash as the last character leaves the string unterminated, so the loop
                // ends and the method throws.
                if (index >= json.Length)
                    break;
                c = json[index++];
                switch (c)
                {
                    case 'b': s.Append('\b'); break;
                    case 'f': s.Append('\f'); break;
                    case 'n': s.Append('\n'); break;
                    case 'r': s.Append('\r'); break;
                    case 't': s.Append('\t'); break;
                    case 'u':
                        s.Append((char)int.Parse(json.Substring(index, 4), NumberStyles.HexNumber));
                        index += 4;
                        break;
                    // Any other escaped character is kept as is, which covers \", \\ and \/.
                    default: s.Append(c); break;
                }
            }
            throw new SerializationException("Invalid JSON string");
        }

        /// <summary>
        /// Takes the longest run of number characters and lets the framework parse it: "-12" gives
        /// long -12 and "2.5e3" gives double 2500.0. The run is not checked first, so "1-2" is
        /// taken whole and long.Parse throws FormatException. An integer beyond long range throws
        /// OverflowException.
        /// </summary>
        static object ParseNumber(string json, ref int index)
        {
            int start = index;
            while (index < json.Length && "+-0123456789.eE".IndexOf(json[index]) != -1)
                index++;
            string s = json.Substring(start, index - start);
            if (s.IndexOfAny(new char[] { '.', 'e', 'E' }) != -1)
                return double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
            return long.Parse(s, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        #endregion

        #region Serialize

        /// <summary>
        /// The order of tests matters. String comes before IEnumerable because a string is a
        /// sequence of chars. The key/value check comes before IDictionary, so a
        /// Dictionary&lt;string, object&gt; goes straight to SerializeObject.
        /// </summary>
        static void SerializeValue(object value, StringBuilder builder)
        {
            if (value == null)
                builder.Append("null");
            else if (value is string)
                SerializeString((string)value, builder);
            else if (value is bool)
                builder.Append((bool)value ? "true" : "false");
            else if (value is float)
                builder.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
            else if (value is double)
                builder.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
            else if (value.GetType().IsPrimitive)
                builder.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            else if (value is IEnumerable<KeyValuePair<string, object>>)
                SerializeObject((IEnumerable<KeyValuePair<string, object>>)value, builder);
            else if (value is IDictionary)
            {
                // Non-generic dictionaries are copied into a member list with each key turned into
                // text by ToString, so an int key 3 is written as "3".
                List<KeyValuePair<string, object>> members = new List<KeyValuePair<string, object>>();
                foreach (DictionaryEntry e in (IDictionary)value)
                    members.Add(new KeyValuePair<string, object>(e.Key.ToString(), e.Value));
                SerializeObject(members, builder);
            }
            else if (value is IEnumerable)
            {
                builder.Append('[');
                bool first = true;
                foreach (object o in (IEnumerable)value)
                {
                    if (!first)
                        builder.Append(',');
                    SerializeValue(o, builder);
                    first = false;
                }
                builder.Append(']');
            }
            else
            {
                // Any other class (a package): its public instance fields.
                List<KeyValuePair<string, object>> members = new List<KeyValuePair<string, object>>();
                Type t = value.GetType();
                foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance))
                    members.Add(new KeyValuePair<string, object>(f.Name, f.GetValue(value)));
                SerializeObject(members, builder);
            }
        }

        /// <summary>
        /// Members are written in the order the enumeration gives them, with commas only between
        /// them, so an empty set writes {}.
        /// </summary>
        static void SerializeObject(IEnumerable<KeyValuePair<string, object>> members, StringBuilder builder)
        {
            builder.Append('{');
            bool first = true;
            foreach (KeyValuePair<string, object> kv in members)
            {
                if (!first)
                    builder.Append(',');
                SerializeString(kv.Key, builder);
                builder.Append(':');
                SerializeValue(kv.Value, builder);
                first = false;
            }
            builder.Append('}');
        }

        static void SerializeString(string s, StringBuilder builder)
        {
            builder.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': builder.Append("\\\""); break;
                    case '\\': builder.Append("\\\\"); break;
                    case '\b': builder.Append("\\b"); break;
                    case '\f': builder.Append("\\f"); break;
                    case '\n': builder.Append("\\n"); break;
                    case '\r': builder.Append("\\r"); break;
                    case '\t': builder.Append("\\t"); break;
                    default:
                        if (c < ' ')
                            builder.Append("\\u" + ((int)c).ToString("x4"));
                        else
                            builder.Append(c);
                        break;
                }
            }
            builder.Append('"');
        }

        #endregion
    }
}
