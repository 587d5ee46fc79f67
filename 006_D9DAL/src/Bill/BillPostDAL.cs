using System;
using System.Data;
using Galbenia.Task;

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
            return row == null || row[0] is DBNull || Convert.ToInt32(row[0]) == 0;
        }
    }
}
