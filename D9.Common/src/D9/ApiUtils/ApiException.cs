/*
 * An exception that carries an interface error code and its message; the enum constructors take
 * the code's number, and its name when no message is given.
 */
using System;
using D9.ApiUtils.Model;

namespace D9.ApiUtils
{
    /// <summary>
    /// 接口错误：错误码与说明，由接口入口写成错误应答
    /// </summary>
    public class ApiException : Exception
    {
        /// <summary>
        /// Example: ApiResultCode.SignError gives ErrorCode 20 and the message "SignError".
        /// </summary>
        public ApiException(ApiResultCode code)
            : this((int)code, code.ToString())
        {
        }

        public ApiException(ApiResultCode code, string message)
            : this((int)code, message)
        {
        }

        public ApiException(int code, string message)
            : base(message)
        {
            // ErrorMsg holds the same text as Message.
            ErrorCode = code;
            ErrorMsg = message;
        }

        public int ErrorCode { get; private set; }

        public string ErrorMsg { get; private set; }
    }
}
