/*
 * Contract for a web log writer: a running check, web and client entry writes, and an IsWriteMySql
 * flag.
 */
using Galbenia.Web.Common;

namespace Galbenia.Web.Extensions.Logging
{
    public interface IWeblogManager
    {
        bool IsRun();
        void WriteWebLog(WebLogItem item);
        void WriteClientLog(ClientLogItem clientLogItem);
        bool IsWriteMySql { get; }
    }
}
