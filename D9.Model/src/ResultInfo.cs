/*
 * Minimal result holding a message, integer code and untyped data, bound to IResultInfo in
 * ModelRegistry.
 */
using D9.Model;
using D9.Interface.Model;

namespace D9.Model
{
    public class ResultInfo : IResultInfo
    {
        public string Msg { get; set; }

        public int Code { get; set; }


        public object Data { get; set; }
    }
}
