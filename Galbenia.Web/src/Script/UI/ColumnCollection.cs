/*
 * Named list type for columns; it adds no members beyond List<Column>.
 */
using System.Collections.Generic;
using System.Web.UI;
using System.Web;
using Galbenia.Web.Ajax;
using Galbenia.Configuration;
using Galbenia.Logging;

namespace Galbenia.Web.Script.UI
{
    public sealed class ColumnCollection : List<Column>
    {
    }
}
