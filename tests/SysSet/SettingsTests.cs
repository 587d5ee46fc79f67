/*
 * Runs ConfigManagerBLL and RoleBLL against the connection named by TestRequests.StubDb and checks
 * the settings they return and the commands they send, as read from CommandLog. Each test clears
 * the log first, so it looks only at its own commands.
 */
using System.Collections;
using System.Linq;
using D9.BLL.SysSet;
using D9.Interface.Model;
using D9.Model;
using D9.Model.SysSet;
using Galbenia.Web.Script;
using SqlServerStub;
using Xunit;
using D9.Tests.Hosting;

namespace D9.Tests.SysSet
{
    public class SettingsTests
    {
        // Named in tests/App.config with the SQL Server stand-in as its provider.
        private const string StubConnection = TestRequests.StubDb;

        public SettingsTests()
        {
            // xUnit makes a new instance for each test, so the model registry is added to the
            // StructureMap container before each test.
            StructureMap.ObjectFactory.Container.Configure(x => x.AddRegistry<ModelRegistry>());
        }

        [Fact]
        public void AccountNotStartedWithoutPositions_SettlementMethodAndPositionSwitchMayChange()
        {
            CommandLog.Clear();
            ConfigManagerBLL bll = new ConfigManagerBLL { ConnectionString = StubConnection };

            // Query returns the settings as an IHashObject in Data, and its flags are read as
            // bools.
            IHashObject settings = (IHashObject)bll.Query(new ConfigManagerModel()).Data;

            Assert.True(settings.GetValue<bool>("IsChangeAT"));
            Assert.True(settings.GetValue<bool>("IsWhsPtEnable"));
            Assert.False(settings.GetValue<bool>("IsHasProperty1"));
            Assert.False(settings.GetValue<bool>("IsHasUpload"));
            // These two queries are where the open account and the warehouse positions are read
            // from.
            Assert.Contains(CommandLog.Commands, c => c.CommandText.Contains("FROM dbo.D9ZtInfo WHERE IsOpen=1"));
            Assert.Contains(CommandLog.Commands, c => c.CommandText.Contains("FROM dbo.BD_Whs_Position"));
        }

        [Fact]
        public void ChosenWarehouses_AreGivenToTheRoleOneByOneWithRoleAndType()
        {
            CommandLog.Clear();
            RoleBLL bll = new RoleBLL { ConnectionString = StubConnection };
            IHashObject first = new HashObject();
            first["WhsID"] = 3;
            IHashObject second = new HashObject();
            second["WhsID"] = 5;
            // Each EList entry is a HashObject holding one WhsID: 3, then 5.
            RoleModel model = new RoleModel { RoleID = 7, EList = new ArrayList { first, second } };

            // The second argument comes back as the Type parameter of each save.
            Assert.True(bll.SaveData(model, 1));

            // There is one UP_SS_SaveRoleDataLimit call per chosen warehouse, in list order, so
            // the second call carries WhsID 5.
            var saves = CommandLog.Commands.Where(c => c.CommandText == "UP_SS_SaveRoleDataLimit").ToList();
            Assert.Equal(2, saves.Count);
            // The keys drop the @, so the lookups below do not depend on the prefix.
            var values = saves[1].Parameters.ToDictionary(p => p.Key.TrimStart('@'), p => p.Value);
            Assert.Equal(5, values["WhsID"]);
            Assert.Equal(7, values["RoleID"]);
            Assert.Equal(1, values["Type"]);
        }
    }
}
