/*
 * Internal contract that formats a value and gives its custom format string.
 */
using System;
using Galbenia.Web.Script;

namespace Galbenia.Web.UI.Report {
	internal interface IDataFormatter {
        Object Format(Object value);
        String GetCustomFormat(Object value);
	}
}
