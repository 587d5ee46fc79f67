/*
 * Gives print rows typed access to their columns: subclass properties read through GetInt and
 * GetString, which turn absent values into 0 or null instead of failing.
 */
using System;
using Galbenia.Web.Script;

namespace D9.Model.Print
{
    /// <summary>
    /// 打印数据的一行：保存打印过程返回的全部列（打印样式按列名取值），
    /// 子类只把程序要读写的列做成属性。
    /// </summary>
    public abstract class PrintRowModel : HashObject
    {
        /// <summary>
        /// 整数列；没有或为空时为 0
        /// </summary>
        protected int GetInt(string key)
        {
            object value;
            // Blank text counts as absent; a decimal such as 2.5 goes to Convert.ToInt32, which
            // rounds it to the even 2.
            if (!TryGetValue(key, out value) || value == null || value is DBNull || Convert.ToString(value) == string.Empty)
            {
                return 0;
            }
            return Convert.ToInt32(value);
        }

        /// <summary>
        /// 文本列；没有时为 null
        /// </summary>
        protected string GetString(string key)
        {
            object value;
            // DBNull passes the null test and converts to empty text.
            return TryGetValue(key, out value) && value != null ? Convert.ToString(value) : null;
        }
    }
}
