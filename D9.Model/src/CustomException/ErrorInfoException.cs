namespace D9.Model.CustomException
{
    /// <summary>
    ///  错误信息，会影响程序的正常运行
    /// </summary>
    public class ErrorInfoException : MyCustomException
    {
        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="code"></param>
        /// <param name="msg"></param>
        public ErrorInfoException(int code, string msg)
            : base(code, msg)
        {            
            //基本上会影响程序的正常运行
            EType = ExceptionType.Error;
        }
        #endregion
    }
}
