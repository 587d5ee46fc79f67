using System;

namespace D9.Common
{
    /// <summary>
    /// 数值转换的扩展方法
    /// </summary>
    public static class ConvertExtensions
    {
        /// <summary>
        /// 转换成 decimal（按 Convert.ToDecimal 的规则）
        /// </summary>
        public static decimal ToDecimal(this object value)
        {
            return Convert.ToDecimal(value);
        }
    }
}
