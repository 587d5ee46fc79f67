using System;
using System.Data;
using System.Linq;
using D9.BLL.Master;
using D9.Interface.Model;
using D9.Model.D9Master;
using Galbenia.Web.Script;
using SqlServerStub;
using Xunit;
using D9.Tests.Hosting;

namespace D9.Tests.Master
{
    public class ServerInfoTests
    {
        // Named in tests/App.config with the SQL Server stand-in as its provider.
        private const string StubConnection = TestRequests.StubDb;

        [Fact]
        public void SavingAKnownServerUpdatesOnlyTheSentColumnsOfItsRowAndReportsAMissingRow()
        {
            CommandLog.Clear();
            IHashObject data = new HashObject();
            // ID selects the row and is sent last, as the WHERE parameter. The other two keys form
            // the SET list in the order added here, hence the values "s2", 3, 4.
            data["ID"] = 4;
            data["ServerName"] = "s2";
            data["RDSAreaID"] = 3;

            IResultData result = new ServerInfoBLL().doSaveServerInfo(StubConnection, data);

            RecordedCommand save = Assert.Single(CommandLog.Commands);
            Assert.Equal("UPDATE dbo.ServerInfo SET ServerName=@ServerName,RDSAreaID=@RDSAreaID WHERE ID=@ID", save.CommandText);
            Assert.Equal(new object[] { "s2", 3, 4 }, save.Parameters.Select(p => p.Value).ToArray());
            // The stand-in changes no row: the server is not there.
            Assert.Equal(-1, result.ErrorCode);
        }

        [Fact]
        public void TheAccountListAskedForFormalAndTrialAccountsWhereNoFormalOneExistsIsEmpty()
        {
            IHashObject filters = new HashObject();
            filters["formaluser"] = 1;
            filters["tryuser"] = 1;

            // With both filters set to 1 and no formal account present, the count is 0.
            Assert.Equal(0, new D9.Master.DataInfoAll(filters).GetItemCount());
        }

        [Fact]
        public void BindingAnAddressThatAnotherServerHoldsKeepsTheServersOwnAddresses()
        {
            CommandLog.Clear();
            DataTable one = new DataTable();
            one.Columns.Add("Count", typeof(int));
            one.Rows.Add(1);
            // The address is taken, and the server holds addresses of its own.
            StubAnswers.Add("from AccessAddress where LinkPath=@LinkPath", one);
            // Every command whose text contains either fragment gets this one-row table with a
            // Count of 1.
            StubAnswers.Add("from AccessAddress where serverkey=@serverkey", one);
            try
            {
                IResultData result = new BindDomainNamesBLL().DoBind(new DomainNameModel { serverkey = "S1", domainname1 = "a.example.com" });

                // -2 is the refusal. The second assertion requires that no command starting with
                // "delete", in any case, was logged.
                Assert.Equal(-2, result.ErrorCode);
                Assert.DoesNotContain(CommandLog.Commands, c => c.CommandText.StartsWith("delete", StringComparison.OrdinalIgnoreCase));
            }
            finally
            {
                StubAnswers.Clear();
            }
        }
    }
}
