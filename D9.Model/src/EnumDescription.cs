/*
 * Attaches a display text, caption and rank to enum types and their fields, and looks a
 * description up by enum value or by display text. All lookups go through GetFields. GetFields
 * reflects over an enum's public static fields once per type, records each field's value on that
 * field's attribute instance, and caches the resulting array under a lock. GetField and the text
 * and caption helpers then scan that cached array in order, so only descriptions obtained through
 * them carry EnumValue.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace D9.Model
{
    /// <summary>
    /// 枚举的自定义属性：显示文本、标题和排序号
    /// （如 BillType 的单据编号前缀与单据名称，ConfigKey 的配置表名、显示名称与序号）
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Field)]
    public class EnumDescription : Attribute
    {
        /// <summary>
        /// 以枚举类型为键，缓存其各字段上带本属性的描述（已填好字段值）
        /// </summary>
        private static readonly Dictionary<Type, EnumDescription[]> fieldCache = new Dictionary<Type, EnumDescription[]>();

        private readonly string enumDisplayText;
        private readonly string enumCaption;
        private readonly int enumRank;

        /// <summary>
        /// 所描述的枚举值，只有经 GetField 取得的描述才有
        /// </summary>
        private object enumValue;

        /// <summary>
        /// 初始化EnumDescription
        /// </summary>
        /// <param name="enumDisplayText">显示文本</param>
        public EnumDescription(string enumDisplayText)
            : this(enumDisplayText, string.Empty, 0)
        {
        }

        /// <summary>
        /// 初始化EnumDescription
        /// </summary>
        /// <param name="enumDisplayText">显示文本</param>
        /// <param name="enumCaption">标题</param>
        public EnumDescription(string enumDisplayText, string enumCaption)
            : this(enumDisplayText, enumCaption, 0)
        {
        }

        /// <summary>
        /// 初始化EnumDescription
        /// </summary>
        /// <param name="enumDisplayText">显示文本</param>
        /// <param name="enumCaption">标题</param>
        /// <param name="enumRank">排序号</param>
        public EnumDescription(string enumDisplayText, string enumCaption, int enumRank)
        {
            // Null text or caption is stored as empty, so EnumDisplayText and EnumCaption never
            // return null. The shorter constructors pass an empty caption and rank 0.
            this.enumDisplayText = enumDisplayText ?? string.Empty;
            this.enumCaption = enumCaption ?? string.Empty;
            this.enumRank = enumRank;
        }

        /// <summary>
        /// 显示文本
        /// </summary>
        public string EnumDisplayText
        {
            get { return enumDisplayText; }
        }

        /// <summary>
        /// 标题
        /// </summary>
        public string EnumCaption
        {
            get { return enumCaption; }
        }

        /// <summary>
        /// 排序号
        /// </summary>
        public int EnumRank
        {
            get { return enumRank; }
        }

        /// <summary>
        /// 所描述的枚举值
        /// </summary>
        public object EnumValue
        {
            get { return enumValue; }
        }

        /// <summary>
        /// 取枚举值的描述，没有描述时返回 null
        /// </summary>
        /// <param name="enumValue">枚举值</param>
        public static EnumDescription GetField(object enumValue)
        {
            // Returning here avoids calling GetType on null.
            if (enumValue == null)
            {
                return null;
            }
            // The runtime type of a boxed enum is the enum itself, so the search covers that
            // enum's descriptions. Other types get an empty array, so a boxed int 1 finds nothing
            // even when some field has value 1, because a boxed enum's Equals also compares the
            // type.
            foreach (EnumDescription item in GetFields(enumValue.GetType()))
            {
                // The first matching entry in the array wins, so when two fields share a value,
                // both values resolve to the same description.
                if (item.enumValue.Equals(enumValue))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// 按显示文本在枚举类型中查找描述，找不到时返回 null
        /// </summary>
        /// <param name="enumDisplayText">显示文本</param>
        /// <param name="enumType">枚举类型</param>
        public static EnumDescription GetField(string enumDisplayText, Type enumType)
        {
            // The comparison is exact and case-sensitive. Stored texts are never null, so a null
            // text matches nothing. enumType must not be null, because GetFields reads its IsEnum
            // property.
            foreach (EnumDescription item in GetFields(enumType))
            {
                if (item.enumDisplayText == enumDisplayText)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// 取枚举值的显示文本，没有描述时返回空串
        /// </summary>
        /// <param name="enumValue">枚举值</param>
        public static string GetFieldText(object enumValue)
        {
            EnumDescription field = GetField(enumValue);
            // A value with no description gives an empty string rather than null.
            return field == null ? string.Empty : field.EnumDisplayText;
        }

        /// <summary>
        /// 取枚举值的标题，没有描述时返回空串
        /// </summary>
        /// <param name="enumValue">枚举值</param>
        public static string GetFieldCaption(object enumValue)
        {
            EnumDescription field = GetField(enumValue);
            return field == null ? string.Empty : field.EnumCaption;
        }

        /// <summary>
        /// 取枚举类型各字段的描述（按声明顺序，不带属性的字段不在其中）
        /// </summary>
        private static EnumDescription[] GetFields(Type enumType)
        {
            // Non-enum types get a fresh empty array and are never added to the cache.
            if (!enumType.IsEnum)
            {
                return new EnumDescription[0];
            }
            // The check and the fill happen under one lock, so each type is reflected at most
            // once. Later calls only do a dictionary lookup, though they still take the lock.
            lock (fieldCache)
            {
                EnumDescription[] fields;
                if (!fieldCache.TryGetValue(enumType, out fields))
                {
                    List<EnumDescription> list = new List<EnumDescription>();
                    // Public static fields are exactly the enum members; the enum's instance value
                    // field is left out.
                    foreach (FieldInfo field in enumType.GetFields(BindingFlags.Public | BindingFlags.Static))
                    {
                        EnumDescription des = (EnumDescription)Attribute.GetCustomAttribute(field, typeof(EnumDescription), false);
                        if (des != null)
                        {
                            // 每次反射得到的属性都是新实例，只在缓存的实例上记下字段值
                            des.enumValue = field.GetValue(null);
                            list.Add(des);
                        }
                    }
                    fields = list.ToArray();
                    // Add cannot meet a duplicate key here, because the lookup and the add happen
                    // under the same lock.
                    fieldCache.Add(enumType, fields);
                }
                return fields;
            }
        }
    }
}
