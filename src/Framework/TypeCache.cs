/*
 * Caches the public members of each Type in a static dictionary, so lookups by name reuse one
 * array per type.
 */
using System;
using UnityEngine;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;

namespace Framework
{
    public class TypeCache
    {
        public Type type;
        public MemberInfo[] members;
        private static Dictionary<Type, TypeCache> cache = new Dictionary<Type, TypeCache>();

        public TypeCache(Type t)
        {
            type = t;
            this.members = t.GetMembers();
        }

        public static TypeCache Get<T>()
        {
            return Get(typeof(T));
        }

        public static TypeCache Get(Type type){
            if (cache.ContainsKey(type))
                return cache[type];
            cache.Add(type, new TypeCache(type));
            return cache [type];
        }

        /// <summary>
        /// Throws ArgumentException when the type is already cached, unlike Get.
        /// </summary>
        public static void Add(Type type){
            cache.Add(type, new TypeCache(type));
        }

        /// <summary>
        /// Returns the first member with exactly this name, or null; among overloaded methods only
        /// the first is found.
        /// </summary>
        public MemberInfo GetMember(string name)
        {
            return members.FirstOrDefault(o => o.Name == name);
        }
    }
}
