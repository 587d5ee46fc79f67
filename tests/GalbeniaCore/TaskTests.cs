/*
 * Checks that a Task built without a connection string takes TaskConfig.ConnectString, refuses
 * with InvalidOperationException while that is null, and runs its SQL with the parameters added
 * beforehand.
 */
using System;
using System.Linq;
using Galbenia.Task;
using SqlServerStub;
using Xunit;
using D9.Tests.Hosting;

namespace D9.Tests.GalbeniaCore
{
    public class TaskTests
    {
        // Named in tests/App.config with the SQL Server stand-in as its provider.
        private const string StubConnection = TestRequests.StubDb;

        [Fact]
        public void ParameterlessTask_RunsOnTheTaskConfigConnectionAndRefusesWithoutOne()
        {
            // ConnectString is static, so it is set here and reset to null in finally for other
            // tests.
            TaskConfig.ConnectString = null;
            Assert.Throws<InvalidOperationException>(() => new Task());

            TaskConfig.ConnectString = StubConnection;
            try
            {
                // Cleared so that Single below finds exactly this task's one command.
                CommandLog.Clear();
                using (Task task = new Task())
                {
                    task.AddParameter("@Name", "本期");
                    // The stand-in answers with no rows, so there is no first row.
                    Assert.Null(task.ExecuteSingleRowSQL("SELECT StartDate From SS_MonthProc WHERE Name = @Name"));
                }

                // The recorded command carries the configured connection string and the @Name
                // parameter with its value.
                RecordedCommand command = CommandLog.Commands.Single();
                Assert.Equal(StubConnection, command.ConnectionString);
                Assert.Equal(new[] { "@Name=本期" }, command.Parameters.Select(p => p.Key + "=" + p.Value));
            }
            finally
            {
                TaskConfig.ConnectString = null;
            }
        }
    }
}
