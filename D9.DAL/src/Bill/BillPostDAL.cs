/*
 * Supports the trial-version limits. It counts the bills in the current account set across every
 * bill table, and checks in the master database whether the account set has a registered dongle.
 * It also gets the dongle's remaining-days status from GarveVio's dataBaseOper.getDogRemainDays,
 * using a verification date. The count uses this DAL's Db, while the registration check uses a
 * master Task the caller passes in; getDogRemainDays opens its own master connection.
 */
using System;
using System.Data;
using Galbenia.Task;
using D9.Common;
using GarveVio;

namespace D9.DAL.Bill
{
    /// <summary>
    /// 试用版的单据数限制：账套中的单据数，账套是否试用版（主库 D9AccountList 中没有已注册的加密锁）
    /// </summary>
    public class BillPostDAL : DALParent
    {
        /// <summary>
        /// 账套中的单据数：PD_BillType 列出的各单据表的记录数之和
        /// </summary>
        public int GetBillCount()
        {
            // The dynamic SQL joins one count query per distinct non-empty BillTable with UNION
            // ALL and sums the counts. For example, tables holding 3 and 5 rows give 8. With no
            // tables, it selects 0.
            string sql = @"declare @sql nvarchar(max)=''
                    Select @sql += case when @sql='' then '' else ' union all ' end + 'select count(1) as c from ' + BillTable
                    from (select distinct BillTable from PD_BillType where isnull(BillTable,'')<>'') t
                    if @sql='' select 0 else begin set @sql = 'select isnull(sum(c),0) from (' + @sql + ') a' EXEC sp_executesql @sql end";
            DataRow row = Db.ExecuteFirstRowSQL(sql);
            return row == null || row[0] is DBNull ? 0 : Convert.ToInt32(row[0]);
        }

        /// <summary>
        /// 账套是否试用版：主库中该账套（全称或编号）没有已注册（regflag = 1）且有加密锁号的记录
        /// </summary>
        /// <param name="ztname">账套名</param>
        /// <param name="master">主库（D9Master）的连接</param>
        public bool IfTrialVersion(string ztname, Task master)
        {
            master.AddParameter("@ztname", ztname);
            DataRow row = master.ExecuteFirstRowSQL(@"SELECT COUNT(1) FROM D9AccountList
                    WHERE (FullName = @ztname OR UserCode = @ztname) AND ISNULL(DogNumber, '') <> '' AND regflag = 1");
            // A missing row, a NULL or a count of 0 all mean trial version.
            return row == null || row[0] is DBNull || Convert.ToInt32(row[0]) == 0;
        }

        /// <summary>
        /// 账套加密锁的到期检查，交给 GarveVio 的 dataBaseOper.getDogRemainDays（按加密锁服务器的验证日期）：
        /// 0 尚余 30 天以上，1 未注册，2 无限期，3 已过期，4 30 天内到期；取不到验证日期时按已过期（3）。
        /// </summary>
        /// <param name="dbName">账套的数据库名（主库 D9AccountList 的 DbName）</param>
        public int getDogRemainDays(string dbName)
        {
            string verifyDate = GarveVio.GarveVio.getVerificaDate(Galbenia.Configuration.AppSettings.GetString("DebugWsd"));
            DateTime date;
            // An empty or unparseable verification date returns 3 at once, without reading the
            // master database.
            if (string.IsNullOrEmpty(verifyDate) || !DateTime.TryParse(verifyDate, out date))
            {
                return 3;
            }
            string master = LoadDataAccess.D9MasterConnectionString;
            string dogNumber;
            // A separate Task opens on the master connection string, and the using block disposes
            // it before the check runs.
            using (Task masterDb = new Task(master))
            {
                masterDb.AddParameter("@dbname", dbName);
                DataRow row = masterDb.ExecuteFirstRowSQL("SELECT DogNumber FROM D9AccountList WHERE DbName = @dbname");
                // An unknown database name or a NULL DogNumber gives an empty dog number, which is
                // still passed on.
                dogNumber = row == null || row[0] is DBNull ? string.Empty : row[0].ToString();
            }
            string message = string.Empty;
            // The library's result code is returned as it is, and the message it fills is
            // discarded.
            return dataBaseOper.getDogRemainDays(dogNumber, "D9", master, Db.ConnectionString, verifyDate, ref message);
        }
    }
}
