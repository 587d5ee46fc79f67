/*
 * Plain data holders for log records, with no behavior. LogItem carries the fields shared by every
 * record, such as timing, request details, connection string and user identity. Each subclass adds
 * fields for one kind of record: web requests, client-side timings, SQL executions, EXPLAIN result
 * rows, or general log messages.
 */
using System;
using Galbenia.Web.Script;

namespace Galbenia.Web.Common
{
	public class LogItem
	{
		public HashObject Data;
		public DateTime DateTime;

		public long ElapsedMilliseconds;
		public string Domain;
		public string Url;
		public string Params;
		public string QueryString;
		public string IPAddress;
		public long BusinessElapsedMilliseconds;

		public string ConnectionString;

		public int? RequestType;
		public ulong RequestId;

		public string UserId;
	}

	public class WebLogItem : LogItem
	{
		public bool IsError;
		public string Referrer;
		public string HostName;
		public string Browser;
		public int Status;
		public string ContentType;
		public string SessionId;
		public int ProcessId;
		public int ThreadId;
		public DateTime EndDateTime;
		public int ReadNetworkElapsed;
		public string FormGuid;
		public long ResponseBytes;
		public long RequestBytes;
		public string Server;
	}

	public class ClientLogItem : LogItem
	{
		/// <summary>
		/// Unlike the other classes, this one exposes its values as auto-properties rather than
		/// public fields.
		/// </summary>
		public ulong RequestGuid {get;set;}
		public long NetworkElapsed { get;set; }
		public long ClientElapsed { get;set; }
	}


	public class SqlLogItem : LogItem
	{
		public string Sql;
		public string ProcedureName;
		public long ConnectElapsedMilliseconds;
		public long ExecuteElapsedMilliseconds;
		public long FetchElapsedMilliseconds;
		public int RowCount;
		public string Error;
		public string Stack;
	}

	/// <summary>
	/// Declared without an access modifier, so it is internal to this assembly, as is
	/// GalbeniaLogItem. Its fields hold the columns of one EXPLAIN row as strings, Rows included.
	/// </summary>
	class ExplainLogItem : LogItem
	{
		public string SelectType;
		public string TableName;
		public string Type;
		public string PossibleKeys;
		public string Key;
		public string KeyLen;
		public string Ref;
		public string Rows;
		public string Extra;
		public string SqlString;
	}

	class GalbeniaLogItem : LogItem
	{
		public string Type;
		public string Content;
		public string Exception;
		public bool IsDebugEnabled;
		public bool IsInfoEnabled;
		public bool IsWarnEnabled;
		public bool IsErrorEnabled;
		public bool IsFatalEnabled;
	}

}
