/*
 * Extension methods that read and write members through reflection; Serialization uses them. Name
 * lookups go through TypeCache, so they see only the public members that Type.GetMembers returns
 * and take the first member with that name. Methods are invoked, properties go through their
 * accessors, and anything else is treated as a FieldInfo.
 */
using UnityEngine;
using System.Linq;
using System.Reflection;

namespace Framework
{
    public static class ReflectionUtility
    {
        public static bool HasAttribute<T>(this System.Reflection.MemberInfo m) where T : System.Attribute
        {
            return System.Attribute.IsDefined(m, typeof(T));
        }

        /// <summary>
        /// Searches inherited attributes too and returns the first match, or null when none is
        /// applied.
        /// </summary>
        public static T GetAttribute<T>(this System.Reflection.MemberInfo m) where T : System.Attribute
        {
            return m.GetCustomAttributes(typeof(T), true).FirstOrDefault() as T;
        }

        public static T GetAttribute<T>(this object m, string memberName) where T : System.Attribute
        {
            var member = TypeCache.Get(m.GetType()).GetMember(memberName);
            if (member == null) return null;
            return member.GetAttribute<T>();
        }

        /// <summary>
        /// A method reports its return type. Any member that is neither a method nor a property is
        /// cast to FieldInfo, so an event or nested type throws InvalidCastException.
        /// </summary>
        public static System.Type GetMemberType(this System.Reflection.MemberInfo member)
        {
            if (member is System.Reflection.MethodInfo)
                return ((System.Reflection.MethodInfo)member).ReturnType;
            else if (member is System.Reflection.PropertyInfo)
                return ((System.Reflection.PropertyInfo)member).PropertyType;
            return ((System.Reflection.FieldInfo)member).FieldType;
        }

        /// <summary>
        /// For a method, gives the type of its first parameter, or null when it has none. Fields
        /// and properties give their own type, and other kinds give null.
        /// </summary>
        public static System.Type GetParamaterType(this System.Reflection.MemberInfo member)
        {
            if (member is System.Reflection.MethodInfo)
            {
                var param = System.Linq.Enumerable.FirstOrDefault(((System.Reflection.MethodInfo)member).GetParameters());
                if (param == null) return null;
                return param.ParameterType;
            }
            else if (member is System.Reflection.PropertyInfo)
                return ((System.Reflection.PropertyInfo)member).PropertyType;
            else if (member is System.Reflection.FieldInfo)
                return ((System.Reflection.FieldInfo)member).FieldType;
            return null;
        }

        /// <summary>
        /// A null instance is replaced by the declaring Type object, which reflection ignores for
        /// static members. A method with parameters receives value as its single argument, while a
        /// parameterless one is just invoked.
        /// </summary>
        public static void SetMemberValue(this System.Reflection.MemberInfo member, object value, object instance)
        {
            if (instance == null)
                instance = member.DeclaringType;
            if (member is System.Reflection.MethodInfo)
            {
                var m = (System.Reflection.MethodInfo)member;
                if (System.Linq.Enumerable.Any(m.GetParameters()))
                    m.Invoke(instance, new object[] { value });
                else
                    m.Invoke(instance, null);
            }
            else if (member is System.Reflection.PropertyInfo)
                ((System.Reflection.PropertyInfo)member).SetValue(instance, value, null);
            else
                ((System.Reflection.FieldInfo)member).SetValue(instance, value);
        }

        /// <summary>
        /// A method is invoked with no arguments and its return value is the result; a void method
        /// gives null.
        /// </summary>
        public static object GetMemberValue(this System.Reflection.MemberInfo member, object instance)
        {
            if (instance == null)
                instance = member.DeclaringType;
            if (member is System.Reflection.MethodInfo)
                return ((System.Reflection.MethodInfo)member).Invoke(instance, null);
            else if (member is System.Reflection.PropertyInfo)
                return ((System.Reflection.PropertyInfo)member).GetValue(instance, null);
            return ((System.Reflection.FieldInfo)member).GetValue(instance);
        }

        /// <summary>
        /// Returns null both when no member has that name and when the member's value is null.
        /// </summary>
        public static object GetMemberValue(this object instance, string propertyName)
        {
            var member = TypeCache.Get(instance.GetType()).GetMember(propertyName);
            if (member == null) return null;
            return member.GetMemberValue(instance);
        }

        /// <summary>
        /// Uses a direct cast, so a boxed value must match T exactly; for example, a boxed int read
        /// as long throws InvalidCastException.
        /// </summary>
        public static T GetMemberValue<T>(this System.Reflection.MemberInfo member, object instance)
        {
            return (T)member.GetMemberValue(instance);
        }

        /// <summary>
        /// Returns the cached array itself, so changing it changes what every later lookup on that
        /// type sees.
        /// </summary>
        public static MemberInfo[] GetRuntimeMembers(this System.Type t){
            return TypeCache.Get(t).members;
        }

        public static MemberInfo GetRuntimeMember(this System.Type t, string name){
            return TypeCache.Get(t).GetMember(name);
        }

        public static bool IsAssignable(this System.Type desiredType, object param)
        {
            return desiredType.IsInstanceOfType(param);
        }

        /// <summary>
        /// Covers only the types in the assembly that contains this code.
        /// </summary>
        public static System.Type[] GetTypes()
        {
            return System.Reflection.Assembly.GetExecutingAssembly().GetTypes();
        }

        /// <summary>
        /// Looks up public fields only and returns null when none matches. A null obj falls back to
        /// the Type, which reflection ignores for static fields.
        /// </summary>
        public static object GetFieldValue(this System.Type t, string field, object obj = null)
        {
            FieldInfo f = t.GetField(field);
            if (f != null)
            {
                if (obj == null)
                    obj = t;
                return f.GetValue(obj);
            }
            return null;
        }

        public static void SetFieldValue(this System.Type t, string field, object value, object obj = null)
        {
            FieldInfo f = t.GetField(field);
            if (f != null)
            {
                if (obj == null)
                    obj = t;
                f.SetValue(obj, value);
            }
        }
        /// <summary>
        /// These test the MemberType flag and pair with the casts below, which throw when the
        /// member is of another kind.
        /// </summary>
        public static bool IsMemberField(this MemberInfo member){
            return (member.MemberType & MemberTypes.Field) != (MemberTypes)0;
        }

        public static bool IsMemberProperty(this MemberInfo member){
            return (member.MemberType & MemberTypes.Property) != (MemberTypes)0;
        }

        public static bool IsMemberMethod(this MemberInfo member){
            return (member.MemberType & MemberTypes.Method) != (MemberTypes)0;
        }

        public static FieldInfo GetMemberFieldInfo(this MemberInfo member){
            return (FieldInfo)member;
        }

        public static PropertyInfo GetMemberPropertyInfo(this MemberInfo member){
            return (PropertyInfo)member;
        }

        public static MethodInfo GetMemberMethodInfo(this MemberInfo member){
            return (MethodInfo)member;
        }
    }

}
