/*
 * A list of IHashObject items, such as query rows, that can also be searched by one key's value
 * and cast to a concrete item type in a single pass.
 */
using System;
using System.Collections.Generic;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// 数据对象列表。
    /// </summary>
    [Serializable]
    public class HashObjectList : List<IHashObject>, IHashObjectList
    {
        public HashObjectList()
        {
        }

        public HashObjectList(IEnumerable<IHashObject> items)
            : base(items)
        {
        }

        public IHashObject Find(string key, object value)
        {
            // Both the wanted value and each item's value become strings, with null and DBNull
            // both mapping to null, so 1 and "1" match and a null value finds the first item whose
            // value is null or DBNull.
            string text = value == null || value is DBNull ? null : Convert.ToString(value);
            foreach (IHashObject item in this)
            {
                object itemValue = item[key];
                string itemText = itemValue == null || itemValue is DBNull ? null : Convert.ToString(itemValue);
                // Ordinal comparison is case-sensitive, so "abc" does not match "ABC".
                if (string.Equals(itemText, text, StringComparison.Ordinal))
                    return item;
            }
            return null;
        }

        /// <summary>
        /// The items cast to T, e.g. AsList&lt;HashObject&gt;() to work on the concrete class.
        /// </summary>
        public List<T> AsList<T>() where T : IHashObject
        {
            List<T> result = new List<T>(Count);
            foreach (IHashObject item in this)
            {
                // This is a cast, not a conversion: an item that is not a T throws
                // InvalidCastException and no partial list is returned.
                result.Add((T)item);
            }
            return result;
        }
    }
}
