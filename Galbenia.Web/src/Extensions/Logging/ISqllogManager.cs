/*
 * Contract for writing one typed SqlLogItem to the SQL log.
 */
using Galbenia.Web.Common;

namespace Galbenia.Web.Extensions.Logging
{
    public interface ISqllogManager
    {
        void WriteSqlLog(SqlLogItem item);
    }
}
