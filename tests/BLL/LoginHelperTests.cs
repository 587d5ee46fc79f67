/*
 * Checks that LoginHelper stops at the account lookup for an unknown account: exactly one query
 * reaches D9Master, and the user gets no id or connection string.
 */
using System.Linq;
using D9.BLL;
using D9.Model;
using SqlServerStub;
using Xunit;

namespace D9.Tests.BLL
{
    public class LoginHelperTests
    {
        [Fact]
        public void UnknownAccountIsRefusedBeforeAnyOperatorOrPasswordIsLookedUp()
        {
            var user = new LoginUser { ZTName = "Shop", ZTCode = "000123", UserCode = "001", Password = "secret" };
            CommandLog.Clear();

            IResultInfo result = new LoginHelper(user, "127.0.0.1").Login();

            Assert.True(result.Code < 0);
            Assert.Equal("账套信息不存在！", result.Msg);
            RecordedCommand lookup = Assert.Single(CommandLog.Commands);
            Assert.Contains("Initial Catalog=D9Master", lookup.ConnectionString);
            Assert.Contains("D9AccountList", lookup.CommandText);
            // FullName is filled from ZTName and UserCode from ZTCode; the @ prefixes are trimmed
            // before comparing.
            Assert.Equal(new[] { "FullName=Shop", "UserCode=000123" }, lookup.Parameters.Select(p => p.Key.TrimStart('@') + "=" + p.Value));
            Assert.Equal(0, user.UserId);
            Assert.Null(user.ConnectionString);
        }
    }
}
