using System;
using System.Data;
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.DAL.SysSet;
using D9.Interface.Model;

namespace D9.BLL.SysSet
{
    /// <summary>
    /// 月结存: the closed periods of SS_MonthProc and the open current period ('本期').
    /// </summary>
    [AutoCreateDAL]
    public class MonthBalanceBLL : BLLParent<MonthBalanceDAL, Interface.Model.IModel>
    {
        /// <summary>
        /// 月结存数据: the periods newest first ("details"), and the start date and period number of
        /// the open current period ('本期'), where the next close begins.
        /// </summary>
        public IHashObject MonthBalanceData()
        {
            HashObject resultObj = new HashObject();
            DataTable resultDt = new DataTable();
            CreateDbHelper(delegate(Task db)
            {
                resultDt = DAL.GetMonthBalance();
            });
            foreach (DataRow row in resultDt.Rows)
            {
                if (Convert.ToString(row["Name"]) == "本期")
                {
                    resultObj["Period"] = row["Period"];
                    resultObj["StartDate"] = row["StartDate"];
                }
            }
            resultObj["details"] = DbHelper.DataTableToObjectList(resultDt);
            return resultObj;
        }

        /// <summary>
        /// 开启月结存
        /// </summary>
        public IResultData StartMB(IHashObject param)
        {
            IResultData result = null;
            CreateDbHelper(delegate(Task db)
            {
                result = DAL.StartMB(param);
            });
            return result;
        }

        /// <summary>
        /// 反结存: the deletes of the latest close run in one transaction.
        /// </summary>
        public IResultData DeleteMB(IHashObject param)
        {
            IResultData result = null;
            CreateDbHelper(delegate(Task db)
            {
                db.BeginTransaction();
                try
                {
                    result = DAL.DeleteMB(param);
                    if (result.IsSuccess)
                    {
                        db.CommitTransaction();
                    }
                    else
                    {
                        db.RollbackTransaction();
                    }
                }
                catch
                {
                    db.RollbackTransaction();
                    throw;
                }
            });
            return result;
        }

        /// <summary>
        /// 检查日期范围内 (both ends included) 是否存在草稿单据
        /// </summary>
        public bool CheckExistDraft(string startDate, string endDate)
        {
            bool isExist = false;
            CreateDbHelper(delegate(Task db)
            {
                isExist = DAL.CheckExistDraft(startDate, endDate);
            });
            return isExist;
        }
    }
}
