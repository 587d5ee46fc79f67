/*
 * Serializable result envelope shaped like ResultData but typed for an IHashObject payload and
 * string custom data, so it serves as both IResultHash and the generic IResultData.
 */
using System;
using Galbenia.Web.Script;
namespace D9.Interface.Model
{
    [Serializable]
    public class ResultHash : IResultHash, IResultData<IHashObject, string>
    {
        public Exception ExResult { get; set; }

        public string CustomData { get; set; }

        public bool IsSuccess { get; set; }

        public IHashObject Data { get; set; }

        public int ErrorCode { get; set; }

        public string Msg { get; set; }

    }
}
