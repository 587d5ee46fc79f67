/*
 * Contract for writing SQL and web log entries from untyped HashObject payloads.
 */
using Galbenia.Web.Common;
using Galbenia.Web.Script;

namespace Galbenia.Web.Extensions.Logging
{
    public interface ILogManager
    {
        void WriteSqlLog(HashObject data);
        void WriteWebLog(HashObject data);
    }
}
