/*
 * Attaches display text to enums and their fields, then reads that text back through reflection.
 * GetFieldTexts collects the attribute instances on an enum's fields once per type, records the
 * field each instance came from, and caches the array. GetFieldText and GetFieldCaption then match
 * a value's ToString() against those field names. GetEnumText reads the attribute on the enum type
 * itself and does not use the cache.
 */
using System;
using System.Collections;
using System.Reflection;
using D9.Model.OperationLog;

namespace D9.Model
{
    /// <summary>
    /// 用户枚举类型的自定义属性，主要用于枚举中定义单据中使用的显示文本
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Field)]
    public class BillEnumDescription : Attribute
    {
        private static readonly object syncRoot = new object();

        /// <summary>
        /// Maps an enum's full name to its cached attribute array; once an entry exists, reads skip
        /// the lock.
        /// </summary>
        private static Hashtable cachedEnum = Hashtable.Synchronized(new Hashtable());

        private string _enumDisplayText;

        /// <summary>
        /// The field this instance was found on; it is set only in GetFieldTexts, so only cached
        /// instances carry it.
        /// </summary>
        private FieldInfo _fieldIno;

        /// <summary>
        /// 初始化BillEnumDescription
        /// </summary>
        public BillEnumDescription()
        {
        }

        /// <summary>
        /// 初始化BillEnumDescription
        /// </summary>
        /// <param name="enumDisplayText">对枚举的描述文本，用于界面显示用</param>
        public BillEnumDescription(string enumDisplayText)
        {
            _enumDisplayText = enumDisplayText;
        }

        /// <summary>
        /// 枚举值的用户描述文本
        /// </summary>
        public string EnumDisplayText
        {
            get { return _enumDisplayText; }
        }

        /// <summary>
        /// 获取类型的自定义属性
        /// </summary>
        /// <param name="enumType"></param>
        /// <returns></returns>
        public static string GetEnumText(Type enumType)
        {
            BillEnumDescription[] enums = (BillEnumDescription[])enumType.GetCustomAttributes(typeof(BillEnumDescription), false);

            //枚举类型的自定义属性只能添加一次
            if (enums.Length != 1)
            {
                // Returns an empty string when the enum type has no attribute.
                return string.Empty;
            }

            return enums[0].EnumDisplayText;
        }

        /// <summary>
        /// 获取枚举字段的自定义属性
        /// </summary>
        /// <param name="enumValue"></param>
        /// <returns></returns>
        public static string GetFieldText(object enumValue)
        {
            // A null enumValue throws here. Matching is by name, so an undefined number falls
            // through to empty; for example, X.Save gives "Save" and returns the text on field
            // Save.
            BillEnumDescription[] fields = GetFieldTexts(enumValue.GetType());
            foreach (BillEnumDescription item in fields)
            {
                if (item._fieldIno.Name == enumValue.ToString())
                {
                    return item.EnumDisplayText;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// 获取单据操作字段的显示文本
        /// </summary>
        /// <param name="enumValue"></param>
        public static string GetFieldCaption(object enumValue)
        {
            // Always searches BillOperationFilesMode, whatever the argument's type, so any object
            // whose ToString() equals a field name there, even a string, finds a caption.
            BillEnumDescription[] fields = GetFieldTexts(typeof(BillOperationFilesMode));

            foreach (BillEnumDescription item in fields)
            {
                if (item._fieldIno.Name == enumValue.ToString())
                {
                    return item.EnumDisplayText;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取枚举字段的所有自定义属性
        /// </summary>
        /// <param name="enumType"></param>
        /// <returns></returns>
        public static BillEnumDescription[] GetFieldTexts(Type enumType)
        {
            //防止线程并发时重复添加
            if (!cachedEnum.Contains(enumType.FullName))
            {
                lock (syncRoot)
                {
                    // Checked again under the lock because another thread may have added the entry
                    // in between, and adding the same key twice would throw.
                    if (!cachedEnum.Contains(enumType.FullName))
                    {
                        FieldInfo[] fieldInfos = enumType.GetFields();
                        ArrayList arrl = new ArrayList();
                        foreach (FieldInfo field in fieldInfos)
                        {
                            object[] objs = field.GetCustomAttributes(typeof(BillEnumDescription), false);
                            // Fields without the attribute are left out of the array.
                            if (objs.Length == 1)
                            {
                                BillEnumDescription des = (BillEnumDescription)objs[0];
                                des._fieldIno = field;
                                arrl.Add(objs[0]);
                            }
                        }

                        cachedEnum.Add(enumType.FullName, (BillEnumDescription[])arrl.ToArray(typeof(BillEnumDescription)));
                    }
                }
            }
            BillEnumDescription[] fields = (BillEnumDescription[])cachedEnum[enumType.FullName];
            // The empty array stays cached, so every call for an enum with no marked field throws,
            // not only the first.
            if (fields.Length == 0)
            {
                throw new NotSupportedException("枚举类型[" + enumType.Name + "]未定义属性EnumValueDescription");
            }

            return fields;
        }
    }
}
