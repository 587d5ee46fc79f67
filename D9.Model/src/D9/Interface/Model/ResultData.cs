/*
 * Serializable result envelope with an untyped payload, custom data, success flag, error code,
 * message and exception, all as plain auto-properties.
 */
using System;

namespace D9.Interface.Model
{
    [Serializable]
    public class ResultData : IResultData, IResultData<object, object>
    {
        public Exception ExResult { get; set; }

        public object CustomData { get; set; }

        public bool IsSuccess { get; set; }

        public object Data { get; set; }

        public int ErrorCode { get; set; }

        public string Msg { get; set; }
    }
}
