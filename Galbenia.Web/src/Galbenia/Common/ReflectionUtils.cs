/*
 * Reflection helpers that classify types, read and write public members by name, and convert
 * values to a member's type. Member lookups use PublicInstance, which includes IgnoreCase.
 * FindProp and SetPropValue therefore try a property first and then a public field of the same
 * name in any case, and SetPropValue converts through ChangeType before assigning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace Galbenia.Common
{
    /// <summary>
    /// 反射辅助方法
    /// </summary>
    public static class ReflectionUtils
    {
        /// <summary>
        /// With IgnoreCase, "name" matches a member called Name; Type.GetProperty and GetField
        /// throw AmbiguousMatchException when two members differ only by case.
        /// </summary>
        private const BindingFlags PublicInstance = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;

        /// <summary>
        /// 是否为简单值类型：基元类型、string、decimal、DateTime、TimeSpan、Guid 及它们的可空类型。
        /// 枚举不算简单类型。
        /// </summary>
        public static bool IsPrimitiveType(Type type)
        {
            Type underlyingType;
            return IsPrimitiveType(type, out underlyingType);
        }

        /// <summary>
        /// 同 <see cref="IsPrimitiveType(Type)"/>；underlyingType 为去掉 Nullable 之后的类型。
        /// </summary>
        public static bool IsPrimitiveType(Type type, out Type underlyingType)
        {
            if (type == null) throw new ArgumentNullException("type");
            // Example: int? gives underlyingType int and true, and bool and char also count as
            // primitive. An enum gives false because IsPrimitive is false for enums.
            underlyingType = Nullable.GetUnderlyingType(type) ?? type;
            Type t = underlyingType;
            return t.IsPrimitive
                || t == typeof(string)
                || t == typeof(decimal)
                || t == typeof(DateTime)
                || t == typeof(TimeSpan)
                || t == typeof(Guid);
        }

        /// <summary>
        /// 数组或泛型集合的元素类型；非泛型集合及其它类型返回 null。
        /// </summary>
        public static Type GetArrayElementType(Type type)
        {
            if (type == null) return null;
            if (type.IsArray) return type.GetElementType();
            // Checked directly because GetInterfaces on IEnumerable<T> itself does not list
            // IEnumerable<T>.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                return type.GetGenericArguments()[0];
            // List<int> gives int, Dictionary<string, int> gives KeyValuePair<string, int>, and
            // string gives char, since string implements IEnumerable<char>.
            foreach (Type i in type.GetInterfaces())
            {
                if (i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                    return i.GetGenericArguments()[0];
            }
            return null;
        }

        /// <summary>
        /// “某类型没有某属性”的提示文字。
        /// </summary>
        public static string GetNoPropMessage(Type type, string propName)
        {
            return string.Format("类型“{0}”没有公共属性“{1}”", type == null ? "null" : type.FullName, propName);
        }

        /// <summary>
        /// 同 <see cref="GetNoPropMessage(Type, string)"/>，取对象的类型。
        /// </summary>
        public static string GetNoPropMessage(object target, string propName)
        {
            return GetNoPropMessage(target == null ? null : target.GetType(), propName);
        }

        /// <summary>
        /// 查找对象的公共属性或字段（忽略大小写），找不到时返回 null。
        /// </summary>
        public static PropInfo FindProp(object target, string name)
        {
            if (target == null || string.IsNullOrEmpty(name)) return null;
            Type type = target.GetType();
            PropertyInfo prop = type.GetProperty(name, PublicInstance);
            // Write-only properties and indexers fall through to the field lookup. The returned
            // name is the one asked for, not the member's own casing.
            if (prop != null && prop.CanRead && prop.GetIndexParameters().Length == 0)
                return new PropInfo(name, prop.PropertyType, prop.GetValue(target, null));
            FieldInfo field = type.GetField(name, PublicInstance);
            if (field != null)
                return new PropInfo(name, field.FieldType, field.GetValue(target));
            return null;
        }

        /// <summary>
        /// 给对象的公共属性（或字段）赋值，值按属性类型转换；找不到属性时抛出异常。
        /// </summary>
        public static void SetPropValue(object target, string propName, object value)
        {
            if (target == null) throw new ArgumentNullException("target");
            Type type = target.GetType();
            PropertyInfo prop = type.GetProperty(propName, PublicInstance);
            // A read-only property does not end the search: a writable public field with the same
            // name is tried next, and the method throws only when neither works.
            if (prop != null && prop.CanWrite)
            {
                prop.SetValue(target, ChangeType(value, prop.PropertyType), null);
                return;
            }
            FieldInfo field = type.GetField(propName, PublicInstance);
            if (field != null && !field.IsInitOnly)
            {
                field.SetValue(target, ChangeType(value, field.FieldType));
                return;
            }
            throw new InvalidOperationException(GetNoPropMessage(type, propName));
        }

        /// <summary>
        /// 把值转换成目标类型：null/DBNull 得到默认值，字符串可转枚举及其它可转换类型。
        /// </summary>
        internal static object ChangeType(object value, Type targetType)
        {
            if (value == null || value is DBNull)
                return targetType.IsValueType && Nullable.GetUnderlyingType(targetType) == null
                    ? Activator.CreateInstance(targetType) : null;
            if (targetType.IsInstanceOfType(value)) return value;

            Type t = Nullable.GetUnderlyingType(targetType) ?? targetType;
            if (t.IsEnum)
            {
                // Strings are parsed as enum names ignoring case; numbers go through
                // Enum.ToObject, which accepts values the enum does not define.
                if (value is string) return Enum.Parse(t, (string)value, true);
                return Enum.ToObject(t, value);
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(t))
                return Convert.ChangeType(value, t, System.Globalization.CultureInfo.InvariantCulture);

            // Covers types outside IConvertible, such as string to Guid through its TypeConverter;
            // anything else ends in InvalidCastException.
            TypeConverter converter = TypeDescriptor.GetConverter(t);
            if (converter != null && converter.CanConvertFrom(value.GetType()))
                return converter.ConvertFrom(value);
            throw new InvalidCastException(string.Format("无法把“{0}”转换为类型“{1}”", value, t.FullName));
        }
    }

    /// <summary>
    /// <see cref="ReflectionUtils.FindProp"/> 找到的成员及其值。
    /// </summary>
    public class PropInfo
    {
        public PropInfo(string name, Type type, object value)
        {
            this.Name = name;
            this.Type = type;
            this.Value = value;
        }

        public string Name { get; private set; }

        public Type Type { get; private set; }

        public object Value { get; private set; }
    }
}
