/*
 * Checks that LogModuleDDL.BuildCreateTable turns column type tags into each database's own types
 * and puts an identity id key first.
 */
using System.Collections.Generic;
using Galbenia.Web.Extensions.Logging;
using Xunit;
using DbType = Galbenia.Web.Script.DbType;

namespace D9.Tests.GalbeniaWeb
{
    public class LogModuleDDLTests
    {
        [Fact]
        public void BuildCreateTable_UsesEachDatabasesTypesAndAnIdentityKey()
        {
            var columns = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("requestguid", "ubigint"),
                new KeyValuePair<string, string>("url", "str:500"),
                new KeyValuePair<string, string>("stack", "text"),
            };

            // ubigint becomes bigint unsigned on MySQL but decimal(20,0) on SQL Server, which has
            // no unsigned bigint; str:500 and text become varchar(500) and text, or nvarchar(500)
            // and nvarchar(max).
            Assert.Equal("create table sqllog (id bigint not null auto_increment primary key, requestguid bigint unsigned null, url varchar(500) null, stack text null) default charset=utf8",
                LogModuleDDL.BuildCreateTable("sqllog", columns, DbType.MySql));
            Assert.Equal("create table sqllog (id bigint identity(1,1) not null primary key, requestguid decimal(20,0) null, url nvarchar(500) null, stack nvarchar(max) null)",
                LogModuleDDL.BuildCreateTable("sqllog", columns, DbType.SqlServer));
        }
    }
}
