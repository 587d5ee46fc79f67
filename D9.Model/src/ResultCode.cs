/*
 * Success is 0 and every other code is negative (-1, -2, -5, -10006, -10007), each with its
 * message text in EnumDescription.
 */
namespace D9.Model
{
    /// <summary>
    /// 响应代码
    /// </summary>
    public enum ResultCode
    {
        /// <summary>
        /// 成功
        /// </summary>
        [EnumDescription("执行成功")]
        Suceessed = 0,

        /// <summary>
        /// 异常信息
        /// </summary>
        [EnumDescription("异常信息")]
        ExceptionInfo = -1,

        /// <summary>
        /// 提示信息
        /// </summary>
        [EnumDescription("提示信息")]
        TipInfo=-2,

        [EnumDescription("首次登录必须修改密码")]
        FirstChangePwd = -5,

        /// <summary>
        /// The program-level codes sit far below -1 to -5, so the two ranges stay apart.
        /// </summary>
        [EnumDescription("应用程序内部错误")]
        Program_Inner_Error = -10006,

        [EnumDescription("账套未激活")]
        Program_NoActive = -10007
    }
}
