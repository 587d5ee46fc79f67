using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Galbenia.Web.Script;

namespace Galbenia.Web.Ajax.Serialization
{
    /// <summary>
    /// Converts deserialized values (hash objects, object arrays, strings, numbers) to the CLR
    /// type a method parameter or a typed getter asks for.
    /// </summary>
    public static class ObjectConverter
    {
        private const string DatePrefix = "/Date(";
        private const string DateSuffix = ")/";

        /// <summary>
        /// path names the value in error messages, e.g. "queryParams.BeginDate".
        /// </summary>
        public static object ConvertObjectToType(object o, Type type, JavaScriptSerializer serializer, string path)
        {
            // A null or object target returns the input untouched, so DBNull reaches an object
            // parameter as DBNull.
            if (type == null || type == typeof(object))
                return o;
            // null and DBNull become the default of a non-nullable value type, e.g. 0 for int or
            // false for bool. Every other target gets null.
            if (o == null || o is DBNull)
            {
                if (type.IsValueType && Nullable.GetUnderlyingType(type) == null)
                    return Activator.CreateInstance(type);
                return null;
            }
            if (type.IsInstanceOfType(o))
                return o;

            // For a nullable target only an empty string gives null. Whitespace is not trimmed
            // here, so " " for int? goes on to ConvertToNumber, which trims it and returns 0.
            Type underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
            {
                if (o is string && ((string)o).Length == 0)
                    return null;
                return ConvertObjectToType(o, underlying, serializer, path);
            }
            if (type.IsEnum)
                return ConvertToEnum(o, type, path);
            if (type == typeof(string))
                return ConvertToString(o);
            if (type == typeof(bool))
                return ConvertToBoolean(o, path);
            if (type == typeof(DateTime))
                return ConvertToDateTime(o, path);
            // Malformed Guid text throws FormatException from the Guid constructor.
            if (type == typeof(Guid))
                return new Guid(Convert.ToString(o, CultureInfo.InvariantCulture));
            if (type.IsPrimitive || type == typeof(decimal))
                return ConvertToNumber(o, type, path);

            // Dictionaries are tried before IEnumerable because a dictionary is also enumerable
            // and would otherwise be treated as a list.
            IDictionary<string, object> dictionary = o as IDictionary<string, object>;
            if (dictionary != null)
                return ConvertDictionary(dictionary, type, serializer, path);

            IEnumerable items = o as IEnumerable;
            if (items != null && !(o is string))
                return ConvertList(items, type, serializer, path);

            throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
                "“{0}”的值（{1}）不能转换为 {2}", path, o.GetType().Name, type.FullName));
        }

        private static object ConvertToEnum(object o, Type type, string path)
        {
            string s = o as string;
            if (s != null)
            {
                long number;
                // Numeric text is taken as the underlying value, e.g. "2" gives the value 2 even
                // if no member defines it. Names match case-insensitively, and an unknown name
                // throws ArgumentException.
                if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                    return Enum.ToObject(type, number);
                return Enum.Parse(type, s, true);
            }
            return Enum.ToObject(type, Convert.ToInt64(o, CultureInfo.InvariantCulture));
        }

        private static string ConvertToString(object o)
        {
            // Dates become "yyyy-MM-dd HH:mm:ss" with no time zone, and fractional seconds are
            // dropped.
            if (o is DateTime)
                return ((DateTime)o).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            // Booleans become lowercase "true"/"false" rather than the "True" that
            // Convert.ToString gives.
            if (o is bool)
                return (bool)o ? "true" : "false";
            return Convert.ToString(o, CultureInfo.InvariantCulture);
        }

        private static bool ConvertToBoolean(object o, string path)
        {
            string s = o as string;
            if (s == null)
                return Convert.ToBoolean(o, CultureInfo.InvariantCulture);
            // After trimming, "1", "true" and "on" give true, and "0", "false", "off" and empty
            // text give false. Word matches ignore case, and any other text, e.g. "yes", throws.
            s = s.Trim();
            if (s == "1" || string.Equals(s, "true", StringComparison.OrdinalIgnoreCase) || string.Equals(s, "on", StringComparison.OrdinalIgnoreCase))
                return true;
            if (s == "0" || s.Length == 0 || string.Equals(s, "false", StringComparison.OrdinalIgnoreCase) || string.Equals(s, "off", StringComparison.OrdinalIgnoreCase))
                return false;
            throw new FormatException(string.Format("“{0}”的值“{1}”不是布尔值", path, s));
        }

        private static DateTime ConvertToDateTime(object o, string path)
        {
            string s = o as string;
            if (s == null)
                return Convert.ToDateTime(o, CultureInfo.InvariantCulture);
            s = s.Trim();
            // "\/Date(1262304000000)\/" is milliseconds since 1970-01-01 UTC.
            if (s.StartsWith(DatePrefix, StringComparison.Ordinal) && s.EndsWith(DateSuffix, StringComparison.Ordinal))
            {
                // Only digits with an optional sign are accepted between the markers.
                // "/Date(-1000)/" is one second before 1970, and a trailing offset such as "+0800"
                // makes long.Parse throw.
                long ms = long.Parse(s.Substring(DatePrefix.Length, s.Length - DatePrefix.Length - DateSuffix.Length), CultureInfo.InvariantCulture);
                return JavaScriptSerializer.FromJavaScriptTicks(ms);
            }
            // Other text is parsed with the invariant culture, e.g. "2010-01-01 08:30".
            return DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces);
        }

        private static object ConvertToNumber(object o, Type type, string path)
        {
            if (o is string)
            {
                string s = ((string)o).Trim();
                // Blank text gives zero of the target type instead of throwing.
                if (s.Length == 0)
                    return Activator.CreateInstance(type);
                o = s;
            }
            else if (o is bool)
            {
                o = (bool)o ? 1 : 0;
            }
            // Values out of range throw OverflowException, e.g. 300 into byte. A double such as
            // 2.5 converted to int rounds to even and gives 2.
            return Convert.ChangeType(o, type, CultureInfo.InvariantCulture);
        }

        private static object ConvertDictionary(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer, string path)
        {
            // When HashObject fits the target, e.g. IHashObject or HashObject itself, the entries
            // are copied into a new HashObject and the values are not converted.
            if (type.IsAssignableFrom(typeof(HashObject)))
            {
                HashObject hash = new HashObject();
                foreach (KeyValuePair<string, object> pair in dictionary)
                    hash[pair.Key] = pair.Value;
                return hash;
            }
            if (type.IsInterface || type.IsAbstract)
                throw new InvalidOperationException(string.Format("“{0}”不能转换为接口或抽象类型 {1}", path, type.FullName));

            // true permits a non-public parameterless constructor. A type without any
            // parameterless constructor throws MissingMethodException.
            object target = Activator.CreateInstance(type, true);
            IDictionary<string, object> targetHash = target as IDictionary<string, object>;
            if (targetHash != null)
            {
                // A HashObject subclass such as GridConfigData takes the entries as they are.
                foreach (KeyValuePair<string, object> pair in dictionary)
                    targetHash[pair.Key] = pair.Value;
                return target;
            }

            foreach (KeyValuePair<string, object> pair in dictionary)
            {
                string memberPath = string.IsNullOrEmpty(path) ? pair.Key : path + "." + pair.Key;
                // Lookup ignores case, so "begindate" sets BeginDate. A matching property that is
                // read-only or indexed falls through to the field lookup. A property marked
                // ScriptIgnore is skipped and its field is not tried.
                PropertyInfo property = type.GetProperty(pair.Key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property != null && property.CanWrite && property.GetIndexParameters().Length == 0)
                {
                    if (!property.IsDefined(typeof(ScriptIgnoreAttribute), true))
                        property.SetValue(target, ConvertObjectToType(pair.Value, property.PropertyType, serializer, memberPath), null);
                    continue;
                }
                FieldInfo field = type.GetField(pair.Key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                // Read-only fields and fields marked ScriptIgnore are left at the value the
                // constructor gave them.
                if (field != null && !field.IsInitOnly && !field.IsDefined(typeof(ScriptIgnoreAttribute), true))
                    field.SetValue(target, ConvertObjectToType(pair.Value, field.FieldType, serializer, memberPath));
                // Keys without a matching member are ignored.
            }
            return target;
        }

        private static object ConvertList(IEnumerable items, Type type, JavaScriptSerializer serializer, string path)
        {
            // Element paths extend the parent path, e.g. "items[2]" for the third element.
            if (type.IsArray)
            {
                Type elementType = type.GetElementType();
                ArrayList values = new ArrayList();
                int index = 0;
                foreach (object item in items)
                    values.Add(ConvertObjectToType(item, elementType, serializer, path + "[" + index++ + "]"));
                return values.ToArray(elementType);
            }

            // itemType is null for non-generic lists. The recursive call then returns each item
            // unconverted through the type == null branch.
            Type itemType = GetListItemType(type);
            object list;
            if (type.IsInterface || type.IsAbstract)
            {
                // For an interface or abstract target a concrete list is chosen in this order:
                // HashObjectList for IHashObject items, then List<T>, then ArrayList.
                if (itemType == typeof(IHashObject) && type.IsAssignableFrom(typeof(HashObjectList)))
                    list = new HashObjectList();
                else if (itemType != null && type.IsAssignableFrom(typeof(List<>).MakeGenericType(itemType)))
                    list = Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
                else if (type.IsAssignableFrom(typeof(ArrayList)))
                    list = new ArrayList();
                else
                    throw new InvalidOperationException(string.Format("“{0}”不能转换为 {1}", path, type.FullName));
            }
            else
            {
                list = Activator.CreateInstance(type, true);
            }

            // A concrete target must implement non-generic IList. A collection that only
            // implements ICollection<T> throws here.
            IList nonGeneric = list as IList;
            if (nonGeneric == null)
                throw new InvalidOperationException(string.Format("“{0}”不能转换为 {1}", path, type.FullName));
            int i = 0;
            foreach (object item in items)
                nonGeneric.Add(ConvertObjectToType(item, itemType, serializer, path + "[" + i++ + "]"));
            return list;
        }

        private static Type GetListItemType(Type type)
        {
            // An item type comes only from IList<T>, IEnumerable<T> or ICollection<T> themselves,
            // or from a type that implements IList<T>.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IList<>) || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>) || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(ICollection<>))
                return type.GetGenericArguments()[0];
            foreach (Type i in type.GetInterfaces())
            {
                if (i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IList<>))
                    return i.GetGenericArguments()[0];
            }
            return null;
        }
    }
}
