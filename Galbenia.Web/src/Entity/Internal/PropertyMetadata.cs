/*
 * Holds the mapping for one entity member: its column name, the reflected property or field behind
 * it, and a flag that excludes it from database work.
 */
using System;

using System.Reflection;


namespace Galbenia.Web.Entity.Internal
{
    internal sealed class PropertyMetadata
    {
        public String FieldName { get; set; }
        public PropertyInfo PropertyInfo { get; set; }
        public FieldInfo FieldInfo { get; set; }

        /// <summary>
        /// 属性添加 [DbIgnore] 可忽略此属性的数据查库操作.
        /// </summary>
        public Boolean IsDbIgnore { get; set; }
    }
}
