// Stand-in for SQL Server: the record of every command that reached the stand-in provider,
// read by tests to see what a job sent.
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SqlServerStub
{
    public sealed class RecordedCommand
    {
        public string ConnectionString { get; internal set; }
        public string CommandText { get; internal set; }
        public CommandType CommandType { get; internal set; }
        /// <summary>Parameter name (as given, with or without '@') to value, in the order added.</summary>
        public IList<KeyValuePair<string, object>> Parameters { get; internal set; }

        /// <summary>The value of the one parameter of that name ('@' or not, on either side).</summary>
        public object this[string name]
        {
            get { return Parameters.Single(p => p.Key.TrimStart('@') == name.TrimStart('@')).Value; }
        }
    }

    public static class CommandLog
    {
        private static readonly List<RecordedCommand> commands = new List<RecordedCommand>();

        public static IList<RecordedCommand> Commands
        {
            get
            {
                lock (commands)
                {
                    return commands.ToList();
                }
            }
        }

        public static void Clear()
        {
            lock (commands)
            {
                commands.Clear();
            }
        }

        internal static void Add(RecordedCommand command)
        {
            lock (commands)
            {
                commands.Add(command);
            }
        }
    }
}
