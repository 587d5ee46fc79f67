/*
 * Captures a database helper's connection and current command as one fixed record. The constructor
 * takes all seven values and read-only properties hand them back. No member assigns a field after
 * construction, so an instance can be kept and read later without it changing. A different
 * connection or command needs a new instance.
 */
using System.Data.Common;

namespace Galbenia.Web.Script {

  internal sealed class DbHelperState {
    private DbConnection connection;
    private string connectionString;
    private DbType dbType;
    private bool hasBegunTransaction;

    private DbHelperCommandKind commandKind;
    private string commandText;

    private bool isSelecting;

    /// <summary>
    /// Arguments are stored as given, with no null or consistency checks; for example, IsSelecting
    /// is not checked against CommandText.
    /// </summary>
    internal DbHelperState(
      DbConnection connection,
      string connectionString,
      DbType dbType,
      bool hasBegunTransaction,
      DbHelperCommandKind commandKind,
      string commandText,
      bool isSelecting) {

      this.connection = connection;
      this.connectionString = connectionString;
      this.dbType = dbType;
      this.hasBegunTransaction = hasBegunTransaction;
      this.commandKind = commandKind;
      this.commandText = commandText;
      this.isSelecting = isSelecting;
    }

    public DbConnection Connection {
      get { return connection; }
    }

    public string ConnectionString {
      get { return connectionString; }
    }

    public DbType DbType {
      get { return dbType; }
    }

    public bool HasBegunTransaction {
      get { return hasBegunTransaction; }
    }

    public DbHelperCommandKind CommandKind {
      get { return commandKind; }
    }

    public string CommandText {
      get { return commandText; }
    }

    public bool IsSelecting {
      get { return isSelecting; }
    }
  }
}
