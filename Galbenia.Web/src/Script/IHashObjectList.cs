using System.Collections.Generic;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// 数据对象列表，例如一次查询的全部行。也可作为非泛型 IList 交给只认 IList 的调用方
    /// （例如返回 IList 的页面方法）。
    /// </summary>
    public interface IHashObjectList : IList<IHashObject>, System.Collections.IList
    {
        /// <summary>
        /// The first item whose value under key equals value (compared as strings, so 1 and "1"
        /// match); null when none does.
        /// </summary>
        IHashObject Find(string key, object value);

        // The members that IList<IHashObject> and IList both declare, stated once for callers.
        new int Count { get; }

        new IHashObject this[int index] { get; set; }

        new void Clear();

        new void RemoveAt(int index);
    }
}
