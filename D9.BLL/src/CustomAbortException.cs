/*
 * An exception that stops the current operation and carries only a message meant for the user.
 */
using System;

namespace D9.BLL
{
    /// <summary>
    /// 中止当前操作的异常，Message 是给用户看的提示
    /// </summary>
    [Serializable]
    public class CustomAbortException : Exception
    {
        public CustomAbortException(string message)
            : base(message)
        {
        }
    }
}
