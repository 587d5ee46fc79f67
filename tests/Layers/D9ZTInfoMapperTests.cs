/*
 * Checks the SQL that D9ZTInfoMapper.GetAccountInfo sends through a stub connection. With 0 it
 * matches name and code together. With 1 it sends a single parameter matched against either
 * column. The stub returns no row, so both calls give null.
 */
using System.Linq;
using D9.Model;
using D9.SQLMapper;
using SqlServerStub;
using Xunit;

namespace D9.Tests.Layers
{
    public class D9ZTInfoMapperTests
    {
        [Fact]
        public void AccountLookupSendsNameAndCodeForOneInstallButOneNameForTheCloud()
        {
            var user = new LoginUser { ZTName = "Shop", ZTCode = "000123" };
            CommandLog.Clear();

            Assert.Null(new D9ZTInfoMapper(new StubConnection()).GetAccountInfo(user, 0));
            Assert.Null(new D9ZTInfoMapper(new StubConnection()).GetAccountInfo(user, 1));

            // The log is cleared first, so the two commands are in call order: the call with 0,
            // then the call with 1.
            RecordedCommand single = CommandLog.Commands[0], cloud = CommandLog.Commands[1];
            Assert.Contains("FullName=@FullName and UserCode=@UserCode", single.CommandText);
            Assert.Equal(new[] { "FullName=Shop", "UserCode=000123" }, single.Parameters.Select(p => p.Key.TrimStart('@') + "=" + p.Value));
            Assert.Contains("FullName=@ztname or UserCode=@ztname", cloud.CommandText);
            Assert.Equal(new[] { "ztname=Shop" }, cloud.Parameters.Select(p => p.Key.TrimStart('@') + "=" + p.Value));
        }
    }
}
