/*
 * Stores key-value pairs in a Dictionary and converts the whole dictionary to JSON and back
 * through Serialization.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Framework
{
    public class CacheBase<K, V>: ISerialize
    {
        protected Dictionary<K, V> dict = new Dictionary<K, V>();

        public Dictionary<K, V> Dictionary { get { return dict; } }

        /// <summary>
        /// Overwrites the value of an existing key instead of throwing.
        /// </summary>
        public virtual void Add(K k, V v)
        {
            dict[k] = v;
        }

        public virtual void Remove(K k)
        {
            if (dict.ContainsKey(k))
                dict.Remove(k);
        }

        /// <summary>
        /// Returns the value when the key is present; otherwise default(V).
        /// </summary>
        public virtual V Get(K k)
        {
            if(dict.ContainsKey(k))
                return dict[k];
            return default(V);
        }

        public virtual string Serialize()
        {
            return Serialization.ToJson(dict);
        }

        /// <summary>
        /// Replaces the dictionary with a new one, so a reference taken earlier through Dictionary
        /// no longer tracks the cache.
        /// </summary>
        public virtual void Deserialize(string s)
        {
            dict = Serialization.FromJson<Dictionary<K,V>>(s);
        }
    }
}
