using System;

namespace D9.Model.CustomException
{
    /// <summary>
    /// 自定义异常父类 
    /// </summary>
    public abstract class MyCustomException : Exception,ILogException
    {
        /// <summary>
        /// 异常信息ID
        /// </summary>
        private string exceptionID = Guid.NewGuid().ToString();

        /// <summary>
        /// 异常信息ID
        /// </summary>
        public string ExceptionID
        {
            get
            {
                // The ID is generated once when the exception is constructed and never changes. It
                // ties the log entry to the message.
                return exceptionID;
            }
        }
        /// <summary>
        /// 异常类型
        /// </summary>
        public ExceptionType EType { get; protected set; }

        /// <summary>
        /// 业务错误编码
        /// </summary>
        public int Code { get; set; }

        #region 构造函数
        /// <summary>
        /// 自定义异常父类
        /// </summary>
        /// <param name="code">错误编码</param>
        /// <param name="msg">错误信息</param>
        public MyCustomException(int code, string msg)
            : base(msg)
        {
            // EType is left at its enum default unless a derived constructor sets it.
            this.Code = code;
        }
        #endregion

        #region  构造异常对象，方便输出统一的错误信息格式输出

        /// <summary>
        /// 构造异常对象，方便输出统一的错误信息格式输出
        /// </summary>
        /// <returns>异常对象</returns>
        public virtual Exception Action()
        {
            //记录日志
            D9.Model.CustomException.ThrowException.WriteLog(this.exceptionID, this, EType);
            // Returns itself after logging, so callers can write "throw ex.Action()" to log and
            // throw in one step.
            return this;
        }
        #endregion
    }
}
