/*
 * Declares one member, Action, which returns an Exception.
 */
using System;

namespace D9.Model.CustomException
{
    /// <summary>
    /// 日志记录异常
    /// </summary>
    public interface ILogException
    {
        Exception Action();
    }
}
