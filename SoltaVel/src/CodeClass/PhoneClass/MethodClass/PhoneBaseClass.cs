/*
 * Base for the phone API method classes; it gives the page size, read from appSettings on each
 * access.
 */
using System;
using System.Configuration;

namespace SoltaVel.CodeClass.PhoneClass.MethodClass
{
    /// <summary>
    /// 手机接口方法类的基类
    /// </summary>
    public class PhoneBaseClass
    {
        /// <summary>
        /// 默认每页记录数
        /// </summary>
        public const int DefaultPageSize = 20;

        /// <summary>
        /// 每页记录数：Web.config 中 appSettings 的 PhonePageSize，未设或无效时为 20
        /// </summary>
        public int PageSize
        {
            get
            {
                int size;
                // A missing key gives null, which TryParse rejects. Values such as "0", "-5" or
                // "abc" also fall back to 20.
                if (int.TryParse(ConfigurationManager.AppSettings["PhonePageSize"], out size) && size > 0)
                {
                    return size;
                }
                return DefaultPageSize;
            }
        }
    }
}
