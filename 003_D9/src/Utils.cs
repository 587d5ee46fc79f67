using System;
using System.Text;

namespace D9
{
    /// <summary>
    /// 站点通用方法
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// 按指定编码把文本转成Base64（多服务器登录时随地址传递登录信息）
        /// </summary>
        /// <param name="encoding">文本的编码</param>
        /// <param name="source">原文</param>
        public static string EncodeBase64(Encoding encoding, string source)
        {
            return Convert.ToBase64String(encoding.GetBytes(source ?? string.Empty));
        }

        /// <summary>
        /// EncodeBase64的逆运算：Base64还原成指定编码的文本
        /// </summary>
        /// <param name="encoding">文本的编码</param>
        /// <param name="result">Base64文本</param>
        public static string DecodeBase64(Encoding encoding, string result)
        {
            return encoding.GetString(Convert.FromBase64String(result ?? string.Empty));
        }
    }
}
