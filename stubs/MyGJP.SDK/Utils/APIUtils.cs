// Stands in for MyGJP.SDK.Utils.APIUtils of the shop platform SDK: filling a request entity from
// page parameters.
using System;
using System.Globalization;
using System.Reflection;
using Galbenia.Web.Script;

namespace MyGJP.SDK.Utils
{
    public static class APIUtils
    {
        /// <summary>
        /// 把 source 中与 target 的可写属性同名(不区分大小写)的值转换为属性的类型后写入；
        /// 没有同名键的属性保持原值，值为 null 时写入属性类型的默认值
        /// </summary>
        public static void ConvertProperties<T>(IHashObject source, T target)
        {
            foreach (PropertyInfo property in target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanWrite || property.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                foreach (var item in source)
                {
                    if (string.Equals(item.Key, property.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        property.SetValue(target, ConvertValue(item.Value, property.PropertyType), null);
                        break;
                    }
                }
            }
        }

        static object ConvertValue(object value, Type type)
        {
            Type valueType = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || value is DBNull)
            {
                return type.IsValueType && valueType == type ? Activator.CreateInstance(type) : null;
            }
            if (valueType.IsInstanceOfType(value))
            {
                return value;
            }
            if (valueType.IsEnum)
            {
                return value is string ? Enum.Parse(valueType, (string)value, true) : Enum.ToObject(valueType, value);
            }
            return Convert.ChangeType(value, valueType, CultureInfo.InvariantCulture);
        }
    }
}
