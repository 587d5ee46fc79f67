// Stand-in for SQL Server: the rows that a test puts in place for the commands that it names. The
// stand-in holds no rows of its own: a command that no test answers has an empty result.
using System;
using System.Collections.Generic;
using System.Data;

namespace SqlServerStub
{
    public static class StubAnswers
    {
        private static readonly List<KeyValuePair<string, DataTable[]>> answers = new List<KeyValuePair<string, DataTable[]>>();

        /// <summary>
        /// The result sets of each command whose text holds commandTextPart (the first such part added
        /// wins): one table of rows, or several for a procedure that answers several.
        /// </summary>
        public static void Add(string commandTextPart, params DataTable[] results)
        {
            lock (answers)
            {
                answers.Add(new KeyValuePair<string, DataTable[]>(commandTextPart, results));
            }
        }

        public static void Clear()
        {
            lock (answers)
            {
                answers.Clear();
            }
        }

        internal static DataTable[] For(string commandText)
        {
            lock (answers)
            {
                foreach (var answer in answers)
                {
                    if (commandText != null && commandText.IndexOf(answer.Key, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        return Array.ConvertAll(answer.Value, table => table.Copy());
                    }
                }
            }
            return null;
        }
    }
}
