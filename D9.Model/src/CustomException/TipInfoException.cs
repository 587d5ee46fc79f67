/*
 * Marks an exception as a notice. The message-only constructor uses code -2, and it and the code
 * constructor both set EType to Info. TryResult returns the code and text of such exceptions
 * without logging them.
 */
using System;

namespace D9.Model.CustomException
{
    /// <summary>
    /// 提示信息异常,当发生该异常，仅仅为提示信息，程序会继续运行
    /// </summary>
    public class TipInfoException : MyCustomException
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="msg"></param>
        public TipInfoException(String msg)
            : base(-2, msg)
        {
            this.EType = ExceptionType.Info;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="code">提示代码</param>
        /// <param name="msg"></param>
        public TipInfoException(int code, String msg)
            : base(code, msg)
        {

            this.EType = ExceptionType.Info;
        }

        /// <summary>
        /// Stores the ResultCode enum as its int value in Code.
        /// </summary>
        public TipInfoException(ResultCode code, String msg)
            : base((int)code, msg)
        {

        }
    }

   
}
