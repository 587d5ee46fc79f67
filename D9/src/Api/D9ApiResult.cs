/*
 * Serializable carrier for an API outcome: result data, error message, a process code and an
 * integer code.
 */
using System;
using Galbenia.Web.Script;
using MyGJP.SDK;

namespace D9.Api
{
    [Serializable]
    public class D9ApiResult
    {
        public IHashObject _ResultData { get; set; }

        public string _ErrorMsg { get; set; }

        public ProcessCode _P_Code { get; set; }

        public int _Dzt_Code { get; set; }
    }
}
