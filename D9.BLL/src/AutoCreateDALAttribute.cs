/*
 * A marker attribute with a static helper that builds T through its parameterless constructor only
 * when the given type carries the marker, itself or through a base class, and otherwise returns
 * default(T).
 */
using System;

namespace D9.BLL
{
    /// <summary>
    /// 自动创建DAL属性
    /// </summary>
    public class AutoCreateDALAttribute : Attribute
    {
        public AutoCreateDALAttribute()
        {
        }

        public static T CreateInstall<T>(Type tp)
        {
            object[] ats = tp.GetCustomAttributes(typeof(AutoCreateDALAttribute), true);
            if (ats == null) return default(T);

            if (ats.Length == 0) return default(T);
            return Activator.CreateInstance<T>();
        }
    }
}
