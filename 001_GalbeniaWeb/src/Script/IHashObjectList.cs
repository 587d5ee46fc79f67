using System.Collections.Generic;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// 数据对象列表，例如一次查询的全部行。
    /// </summary>
    public interface IHashObjectList : IList<IHashObject>
    {
        /// <summary>
        /// The first item whose value under key equals value (compared as strings, so 1 and "1"
        /// match); null when none does.
        /// </summary>
        IHashObject Find(string key, object value);
    }
}
