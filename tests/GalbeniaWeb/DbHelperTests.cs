using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Galbenia.Web.Script;
using SqlServerStub;
using Xunit;
using DbType = Galbenia.Web.Script.DbType;

namespace D9.Tests.GalbeniaWeb
{
    public class DbHelperTests
    {
        /// <summary>
        /// Rows keyed P1 to P3; the DBNull Qty in the middle row is what the null-mapping and
        /// paging assertions look for.
        /// </summary>
        private static DataTable CreateTable()
        {
            var table = new DataTable();
            table.Columns.Add("PtypeId", typeof(string));
            table.Columns.Add("Qty", typeof(decimal));
            table.Rows.Add("P1", 2m);
            table.Rows.Add("P2", DBNull.Value);
            table.Rows.Add("P3", 5m);
            return table;
        }

        [Fact]
        public void DataTableToObjectList_GivesOneHashPerRowWithNullForDbNull()
        {
            IHashObjectList list = DbHelper.DataTableToObjectList(CreateTable());

            Assert.Equal(3, list.Count);
            // Lookups ignore case, so ptypeid and QTY find the columns PtypeId and Qty.
            Assert.Equal("P1", list[0]["ptypeid"]);
            Assert.Equal(2m, list[0].GetValue<decimal>("QTY"));
            Assert.True(list[1].ContainsKey("Qty"));
            Assert.Null(list[1]["Qty"]);
        }

        [Fact]
        public void DataTableToItemList_KeepsOnlyTheRequestedPage()
        {
            // With arguments 1 and 5 the page starts at the second row and runs out after the
            // third, so it holds two rows although five were asked for.
            DbHelper._ScriptDbItemList page = DbHelper.DataTableToItemList(CreateTable(), 1, 5);

            Assert.Equal(new[] { "PtypeId", "Qty" }, page.fields);
            Assert.Equal(2, page.rows.Length);
            Assert.Equal(new object[] { "P2", null }, (object[])page.rows[0]);
            Assert.Equal("P3", ((object[])page.rows[1])[0]);
        }

        [Fact]
        public void BuildParameters_PrefixesNamesOnceAndEscapesLikeValues()
        {
            using (var db = new DbHelper("Data Source=127.0.0.1;Initial Catalog=D9;User ID=d9;Password=d9"))
            {
                // @BillId already carries the prefix and keeps just one; Memo gets it added, and
                // its null value goes out as DBNull.
                db.AddParameter("@BillId", 7).AddParameter("Memo", null);
                db.AddLikeParameter("PtypeName", "50%_off");
                db.AddOutputParameter("errmsg", string.Empty);

                var parameters = db.BuildParameters(new SqlCommand());

                Assert.Equal("@BillId", parameters[0].ParameterName);
                Assert.Equal("@Memo", parameters[1].ParameterName);
                Assert.Equal(DBNull.Value, parameters[1].Value);
                // Like escaping wraps % and _ in brackets so they match literally, then surrounds
                // the value with % for a contains search: 50%_off becomes %50[%][_]off%.
                Assert.Equal("%50[%][_]off%", parameters[2].Value);
                Assert.Equal(ParameterDirection.InputOutput, parameters[3].Direction);
                Assert.Equal(4000, parameters[3].Size);
            }
        }

        [Fact]
        public void ExecuteProcedure_SendsTheParametersOnceThroughTheProviderConfiguredForItsServer()
        {
            // Clearing first makes Commands[0] and Commands[1] the procedure and the select below.
            CommandLog.Clear();
            using (var db = new DbHelper("Data Source=127.0.0.1;Initial Catalog=ZT000123;Integrated Security=True"))
            {
                db.AddParameter("BillId", 7).AddParameter("@BillType", 11);
                DataTable table = db.ExecuteProcedure("UP_PD_Test");
                IHashObjectList rows = db.Select("select 1");

                Assert.Equal(0, table.Rows.Count);
                Assert.Empty(rows);
            }

            RecordedCommand procedure = CommandLog.Commands[0], select = CommandLog.Commands[1];
            Assert.Equal(CommandType.StoredProcedure, procedure.CommandType);
            Assert.Equal("UP_PD_Test", procedure.CommandText);
            Assert.Equal(new[] { "@BillId=7", "@BillType=11" }, procedure.Parameters.Select(p => p.Key + "=" + p.Value));
            // Parameters added for the procedure are not sent again with the later Select.
            Assert.Empty(select.Parameters);
        }

        [Fact]
        public void GetDbType_TellsMySqlFromSqlServerByTheConnectionString()
        {
            Assert.Equal(DbType.MySql, DbHelper.GetDbType("Server=127.0.0.1;Port=3306;Database=d9;Uid=d9;Pwd=d9"));
            Assert.Equal(DbType.SqlServer, DbHelper.GetDbType("Data Source=127.0.0.1;Initial Catalog=D9;User ID=d9;Password=d9"));
        }

        [Fact]
        public void IndexOfRow_ReportsMissingAndRepeatedKeys()
        {
            DataTable table = CreateTable();
            table.Rows.Add("P3", 1m);

            // -255 for a null key, -1 when no row matches, -2 when the key occurs more than once
            // (P3 after the added row), otherwise the row's index.
            Assert.Equal(-255, DbHelper.IndexOfRow(table, "PtypeId", null));
            Assert.Equal(0, DbHelper.IndexOfRow(table, "PtypeId", "P1"));
            Assert.Equal(-1, DbHelper.IndexOfRow(table, "PtypeId", "P9"));
            Assert.Equal(-2, DbHelper.IndexOfRow(table, "PtypeId", "P3"));
        }
    }
}
