/*
 * A class attribute that names the list property receiving the child elements written directly
 * under the class's XML element. Derived classes inherit it, and a class can carry only one.
 */
using System;

namespace Galbenia.Serialization.Xml
{
    /// <summary>
    /// 指定类的内容属性：XML 中直接写在该类元素下的子元素，加入这个属性（只读、IList 类型）的列表。
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Stored exactly as given. The constructor does not check for null or an empty name.
        /// </summary>
        private readonly string name;

        /// <summary>
        /// 内容属性的名称。
        /// </summary>
        public string Name
        {
            get { return name; }
        }
    }
}
