/*
 * Receives every log entry that Log writes at an enabled level, after log4net has taken it. There
 * is one method per level, each taking the same message object and optional exception that Log
 * got.
 */
using System;

namespace Galbenia.Logging
{
    /// <summary>
    /// 附加的日志记录器（如写数据库的日志），通过 <see cref="Log.RegisterGalbeniaLog"/> 注册后，
    /// <see cref="Log"/> 的每条已启用级别的日志都会转给它。
    /// </summary>
    public interface IGalbeniaLog
    {
        void Debug(object message, Exception exception = null);

        void Info(object message, Exception exception = null);

        void Warn(object message, Exception exception = null);

        void Error(object message, Exception exception = null);

        void Fatal(object message, Exception exception = null);

        void Token(object message, Exception exception = null);
    }
}
