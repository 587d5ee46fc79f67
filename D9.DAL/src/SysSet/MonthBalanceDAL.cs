/*
 * Manages month-end closings recorded in SS_MonthProc. It lists closed periods newest first,
 * starts a closing through the UP_SS_MonthBalance stored procedure, checks for draft bills in a
 * date range, and undoes the latest closing. StartMB and DeleteMB report through IResultData with
 * a message on failure, while CheckExistDraft returns a bool. All calls run on the Db task
 * inherited from DALParent.
 */
using System;
using System.Linq;
using System.Text;
using Galbenia.Task;
using Galbenia.Web.Script;
using System.Data;
using StructureMap;
using D9.Interface.Model;

namespace D9.DAL.SysSet
{
    public class MonthBalanceDAL : DALParent
    {
        #region 查询月结存数据
        /// <summary>
        /// 查询月结存数据
        /// </summary>
        /// <returns></returns>
        public DataTable GetMonthBalance()
        {
            // Highest Period first, so the first row is the latest period.
            return Db.ExecuteSQL("SELECT Period, Name, StartDate, EndDate FROM SS_MonthProc ORDER BY Period DESC");
        }
        #endregion

        #region 开启月结存
        /// <summary>
        /// 开启月结存
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public IResultData StartMB(IHashObject param)
        {
            IResultData ret = new ResultData();
            int returnvalue = 0;
            // The procedure's return value decides the result: any negative value is a failure,
            // and zero or above is success.
            returnvalue = Db.ExecuteReturnValueProcedure("UP_SS_MonthBalance", param);
            if (returnvalue < 0)
            {
                ret.IsSuccess = false;
                // Only -1 to -4 have messages; any other negative value still fails but leaves
                // CustomData unset.
                switch (returnvalue)
                {
                    case -1:
                        ret.CustomData = "数据库操作失败，请稍后重试";
                        break;
                    case -2:
                        ret.CustomData = "系统尚在期初，不能做月结存";
                        break;
                    case -3:
                        ret.CustomData = "月结存名称重复";
                        break;
                    case -4:
                        ret.CustomData = "系统存在未验收完成的调拨单，不能做月结存";
                        break;
                }
            }
            else
            {
                ret.IsSuccess = true;
            }
            return ret;
        }
        #endregion

        #region 检查指定日期范围内是否存在草稿单据
        /// <summary>
        /// 检查指定日期范围是否存在草稿单据(指定日期:起始日期和末结日期)
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public bool CheckExistDraft(string startDate, string endDate)
        {
            // {0} is filled with each table name in turn; BETWEEN includes both the start date and
            // the end date.
            string strSql = "SELECT 1 FROM {0} WHERE BillDate BETWEEN @startDate AND @endDate AND IsDraft = 1";
            StringBuilder strSb = new StringBuilder();
            // The tables to scan are every distinct BillTable of bill types with CanPost 1, plus
            // the two invoice tables added by UNION ALL.
            strSb.Append(" SELECT DISTINCT BillTable FROM PD_BillType WHERE CanPost = 1 ");
            strSb.Append(" UNION ALL");
            strSb.Append(" SELECT 'MF_SellInvoiceBill' ");
            strSb.Append(" UNION ALL");
            strSb.Append(" SELECT 'MF_PchInvoiceBill' ");
            DataTable tbBillTableName = Db.ExecuteSQL(strSb.ToString());
            bool isExist = false;
            foreach (DataRow dr in tbBillTableName.Rows)
            {
                // Both dates are added again before each table's query.
                Db.AddParameter("@startDate", startDate);
                Db.AddParameter("@endDate", endDate);
                // The first table with any draft row ends the scan; with no tables listed the
                // result stays false.
                if (Db.ExecuteSQL(string.Format(strSql, dr[0].ToString())).Rows.Count != 0)
                {
                    isExist = true;
                    break;
                }
            }
            return isExist;
        }
        #endregion 

        #region 反结存
        /// <summary>
        /// 反结存
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public IResultData DeleteMB(IHashObject param)
        {
            IResultData ret = new ResultData();
            int period = param.GetValue<int>("Period");
            string name = param.GetValue<string>("Name");
            string startDate = param.GetValue<string>("StartDate");
            #region 获取当前是否存在该期间的月结存信息
            // dr holds the highest Period, which the checks below compare against.
            DataRow dr = Db.ExecuteFirstRowSQL("SELECT TOP 1 Period FROM SS_MonthProc ORDER BY Period DESC");
            // This is the State of the requested period; a true value blocks the deletion below.
            bool state =  Convert.ToBoolean(Db.ExecuteFirstRowSQL(string.Format("SELECT [State] FROM dbo.SS_MonthProc WHERE Period = {0}",period))[0]);
            #endregion 
            #region 结存期间有效性判断
            // Only the period just before the highest one may be undone, and only when its State
            // is false. For example, with highest Period 7, periods 7 and 5 are refused and period
            // 6 passes.
            if (period == Convert.ToInt16(dr[0].ToString()))
            {
                ret.IsSuccess = false;
                ret.CustomData = "本期不是已结存的期间，不能删除";
            }
            else if (period != Convert.ToInt16(dr[0].ToString()) - 1)
            {
                ret.IsSuccess = false;
                ret.CustomData = name + "不是本期最近的月结存期间，不能删除";
            }
            else if (state)
            {
                ret.IsSuccess = false;
                ret.CustomData = name + "期间数据已经归档，不能删除";
            }
            else
            {
                // The requested period's rows are removed from the four month tables. Then the row
                // named '本期' takes that period number and the caller's StartDate; removing period
                // 6 sets that row's Period to 6.
                StringBuilder rSb = new StringBuilder();
                rSb.Append("DELETE FROM SS_MonthProc WHERE Period = @period ");
                rSb.Append("DELETE FROM SS_MonthBalance WHERE Period = @period ");
                rSb.Append("DELETE FROM SS_MonthArAp WHERE Period = @period ");
                rSb.Append("DELETE FROM SS_MonthStock WHERE Period = @period ");
                rSb.Append("UPDATE SS_MonthProc SET Period = @period, StartDate = @startDate WHERE Name = '本期' ");
                Db.AddParameter("@period", period);
                Db.AddParameter("@startDate", startDate);
                // Only a negative affected-row count is treated as failure.
                if (Db.ExecuteNonQuerySQL(rSb.ToString()) < 0)
                {
                    ret.IsSuccess = false;
                    ret.CustomData = "数据库操作失败，请稍后重试";
                }
                else
                {
                    ret.IsSuccess = true;
                }
            }
            #endregion 
            return ret;
        }
        #endregion 

    }
}
