using System.Collections.Generic;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// 以字符串为键（不区分大小写）的数据对象，带类型转换的取值方法。
    /// </summary>
    public interface IHashObject : IDictionary<string, object>
    {
        /// <summary>
        /// A missing key reads as null instead of throwing.
        /// </summary>
        new object this[string key] { get; set; }

        /// <summary>
        /// The value converted to T; a missing, null or DBNull value gives default(T).
        /// </summary>
        T GetValue<T>(string key);

        /// <summary>
        /// The value converted to T; a missing, null, DBNull or (for non-string T) empty-string
        /// value gives defaultValue.
        /// </summary>
        T GetValue<T>(string key, T defaultValue);

        /// <summary>
        /// Copies every entry into target, overwriting entries with the same key.
        /// </summary>
        void CopyTo(IHashObject target);

        /// <summary>
        /// A new hash object with the same entries (the values themselves are not copied).
        /// </summary>
        IHashObject Clone();
    }
}
