/*
 * Backs the stock check list page. DataSource runs UP_PD_StockCheck and collapses its rows to one
 * per BillNo, joining the linked bill codes into two columns. BindLimit puts the user's Create,
 * Modify, Delete and Operate rights into Context, and HasLimit checks the same rights again when
 * Delete or Operate is called. Operate posts the bills built from a stock check inside one
 * transaction and then marks the check with Stt 1, which the same method rejects on a later call.
 * GetSysPlan supplies the default filter with Stt 2, the same value DataSource falls back to.
 */
using System;
using System.Data;
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.Bill;
using D9.BLL.Bill.Stock;
using D9.BLL.Login;
using D9.BLL.SysSet;
using D9.Common;
using D9.Interface.Model;
using D9.Model;
using D9.Model.Bill;
using D9.Model.Bill.Stock;
using D9.Model.SysSet;

namespace D9.Report.Stock
{
    [NeedLogin]
    public class StockCheck : ReportParent
    {
        /// <summary>
        /// 初始化页面控件
        /// </summary>
        public override void InitializeContext()
        {
            // The report filter values go to the page unchanged.
            IHashObject Info = utils.ReportFilterDataBind();
            Context["Info"] = Info;
        }

        /// <summary>
        /// 列表数据源
        /// </summary>
        /// <returns></returns>
        public override IPagerDataSource DataSource(string conString)
        {
            return new GridSpPagerSource(pageParams, (queryParam, task) =>
            {
                IResultData resultData = StructureMap.ObjectFactory.GetInstance<IResultData>();
                task.AddParameter("@DeptID", queryParam.GetValue<string>("DeptID", string.Empty));
                task.AddParameter("@PageNo", queryParam.GetValue<int>("PageNo", 1));
                task.AddParameter("@PageSize", queryParam.GetValue<int>("PageSize", 15));
                task.AddParameter("@BillStartDate", queryParam.GetValue<DateTime>("BillStartDate"));
                task.AddParameter("@BillEndDate", Utils.GetEndDate(queryParam.GetValue<DateTime>("BillEndDate")));
                task.AddParameter("@OperatorID", SessionManager.UserID);
                task.AddParameter("@WhsID", queryParam.GetValue<string>("WhsID", string.Empty));
                task.AddParameter("@ElyID", queryParam.GetValue<string>("ElyID", string.Empty));
                task.AddParameter("@GoodsID", queryParam.GetValue<string>("GoodsID", string.Empty));
                int goodTypeID = 0;
                // A GoodsTypeID that is absent or not an integer is sent as 0.
                if (int.TryParse(queryParam.GetValue<string>("GoodsTypeID", string.Empty), out goodTypeID))
                {
                    task.AddParameter("@GoodsTypeID", goodTypeID);
                }
                else
                {
                    task.AddParameter("@GoodsTypeID", 0);
                }
                int index = 0;
                // stt falls back to 2 when it is missing or not an integer, matching the Stt of 2
                // that GetSysPlan puts in the default filter.
                if (int.TryParse(queryParam.GetValue<string>("stt", string.Empty), out index))
                {
                    task.AddParameter("@stt", index);
                }
                else
                {
                    task.AddParameter("@stt", 2);
                }
                // The procedure can return several rows for one BillNo, one for each linked bill,
                // and the loop below merges them.
                var rows = task.ExecuteProcedure("UP_PD_StockCheck");
                // data gets the procedure's schema but no rows. The three text columns are added
                // to both tables in the same order, so row.ItemArray fits newRow value for value.
                var data = rows.Clone();
                var strType = Type.GetType("System.String");
                data.Columns.Add(new DataColumn("SpillBillCode", strType));
                data.Columns.Add(new DataColumn("LossBillCode", strType));
                data.Columns.Add(new DataColumn("SttName", strType));
                rows.Columns.Add(new DataColumn("SpillBillCode", strType));
                rows.Columns.Add(new DataColumn("LossBillCode", strType));
                rows.Columns.Add(new DataColumn("SttName", strType));
                foreach (DataRow row in rows.Rows)
                {
                    // The filter compares BillNo as a number; a BillNo already present in data was
                    // merged on an earlier pass and is skipped.
                    string filter = "BillNo="+row["BillNo"].ToString();
                    if (data.Select(filter).Length==0)
                    {
                        DataRow newRow = data.NewRow();
                        // The first row for a BillNo supplies every other column of the merged
                        // row.
                        newRow.ItemArray = row.ItemArray;
                        foreach (DataRow subRow in rows.Select(filter))
                        {
                            int bTypeID;
                            // Rows whose BillTypeID is not an integer add no code.
                            if (int.TryParse(subRow["BillTypeID"].ToString(), out bTypeID))
                            {
                                //盘赢/单
                                if (bTypeID == 306)
                                {
                                    // Codes are joined with commas, and a comma is added only once
                                    // the column already holds text. Rows with type 306 and codes
                                    // A then B give SpillBillCode "A,B", and any other type adds
                                    // to LossBillCode instead.
                                    newRow["SpillBillCode"] = string.Format("{0}{1}{2}", newRow["SpillBillCode"],
                                        (newRow["SpillBillCode"] == null || string.IsNullOrWhiteSpace(newRow["SpillBillCode"].ToString())) ? string.Empty : ",",
                                       subRow["LSBillCode"].ToString());
                                }else{
                                    newRow["LossBillCode"] = string.Format("{0}{1}{2}", newRow["LossBillCode"],
                                        (newRow["LossBillCode"] == null || string.IsNullOrWhiteSpace(newRow["LossBillCode"].ToString())) ? string.Empty : ",",
                                       subRow["LSBillCode"].ToString());
                                }
                            }
                        }
                        // Stt 1 gets the first label, and any other value gets the second.
                        newRow["SttName"] = Convert.ToInt32(newRow["Stt"]) == 1 ? "已处理" : "未处理";
                        data.Rows.Add(newRow);
                    }
                }
                resultData.Data = data;
                return resultData;
            });
        }

        /// <summary>
        /// 页面初始化
        /// </summary>
        public override void InitializeQuery(Task task)
        {
        }

        /// <summary>
        /// 绑定权限信息
        /// </summary>
        protected override void BindLimit()
        {
            // Rights come from OperatorLimit, except for user ID 1, which gets all four.
            IHashObject Limits = new HashObject();
            if (SessionManager.GetLoginUser().UserId == 1)
            {
                Context["Create"] = true;
                Context["Modify"] = true;
                Context["Delete"] = true;
                Context["Operate"] = true;
            }
            else
            {
                // Each of the four IDs maps to one flag; Delete and Operate check the same IDs
                // again through HasLimit.
                IHashObject hash = OperatorLimit.GetLimit(OperatorLimit.LimitKey.jurID, new int[] { 1430010
                    , 1430110, 1430210, 1430310 });
                Context["Create"] = Convert.ToBoolean(hash["1430010"]);
                Context["Modify"] = Convert.ToBoolean(hash["1430110"]);
                Context["Delete"] = Convert.ToBoolean(hash["1430210"]);
                Context["Operate"] = Convert.ToBoolean(hash["1430310"]);
            }

            // The flags are also collected into a single Limits hash in Context.
            Limits["Create"] = Context["Create"];
            Limits["Modify"] = Context["Modify"];
            Limits["Delete"] = Context["Delete"];
            Limits["Operate"] = Context["Operate"];
            Context["Limits"] = Limits;
        }

        /// <summary>
        /// Applies the same rule as BindLimit to a single right: user ID 1 always passes, and
        /// anyone else needs the flag for limitId.
        /// </summary>
        private bool HasLimit(int limitId)
        {
            if (SessionManager.GetLoginUser().UserId == 1)
            {
                return true;
            }
            IHashObject hash = OperatorLimit.GetLimit(OperatorLimit.LimitKey.jurID, new int[] { limitId });
            return Convert.ToBoolean(hash[limitId.ToString()]);
        }

        [WebMethod()]
        public IResultData Delete(IHashObject obj)
        {
            // Without the right, a failed result with a message is returned and the DAL is not
            // called.
            if (!HasLimit(1430210))
            {
                IResultData denied = StructureMap.ObjectFactory.GetInstance<IResultData>();
                denied.IsSuccess = false;
                denied.CustomData = "没有删除权限！";
                return denied;
            }
            StockCheckDAL dal = new StockCheckDAL(ConnectionString(), string.Empty);
            return dal.Delete(obj);
        }

        [WebMethod()]
        public IResultData Operate(IHashObject obj)
        {
            IResultData resultData = StructureMap.ObjectFactory.GetInstance<IResultData>();
            // Without the right, nothing is read or written.
            if (!HasLimit(1430310))
            {
                resultData.IsSuccess = false;
                resultData.CustomData = "没有盘点处理权限！";
                return resultData;
            }
            StockCheckDAL dal = new StockCheckDAL();
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                long bno = obj.GetValue<long>("BillNo", 0);
                task.AddParameter("@BillNo", bno);
                // The stored state is checked before the transaction begins: a missing check, or
                // one already at Stt 1, returns a failed result, so a processed check is not
                // posted twice.
                var vals = task.ExecuteFirstRowSQL(dal.QueryBillSttSql);
                // IsSuccess stays false on every path until the transaction completes.
                resultData.IsSuccess = false;
                if (vals == null)
                {
                    resultData.CustomData = "该盘点单不存在！";
                    return resultData;
                }
                else if (Convert.ToInt16(vals["Stt"]) == 1)
                {
                    resultData.CustomData = "该盘点单已盘点处理！";
                    return resultData;
                }
                // All bill postings, the bill number updates and the Stt change share this
                // transaction, so they either commit together or are rolled back in the catch.
                task.BeginTransaction();
                try
                {
                    // CreatorID and AutoRemark are set on obj before it is passed to dal.GetBill.
                    obj["CreatorID"] = SessionManager.UserID;
                    obj["AutoRemark"] = ConfigData.GeteValue(ConfigKey.AutoRemark);
                    string logMsg = string.Empty;
                    foreach (var bill in dal.GetBill(task, obj))
                    {
                        // Each bill is marked with ConfirmAuditStt 1 and posted by the poster
                        // chosen from its BillType.
                        bill.ConfirmAuditStt = 1;
                        var poster = BillPostManager.CreateInstall<MinusStockBillModel>((BillType)bill.BillType);
                        var rst = poster.PostForOS(bill, task);
                        if (!rst.IsSuccess)
                        {
                            // A failed posting throws with the msg from its CustomData, which
                            // stops the loop and rolls back everything posted so far.
                            throw new Exception(((IHashObject)rst.CustomData)["msg"].ToString());
                        }
                        // Only bills for which UpdateStockBillNo returns true are listed in the
                        // success message, as 【code】 entries separated by CRLF.
                        if (dal.UpdateStockBillNo(bno,bill,task))
                        {
                            logMsg = string.Format("{0}{1}{2}", logMsg ,(logMsg.Length>0? "\r\n" : string.Empty), "【" + bill.BillCode + "】"
                                );
                        }
                    }
                    // Setting Stt to 1 inside the transaction is what makes the check above reject
                    // a second call.
                    task.AddParameter("@Stt", 1);
                    task.AddParameter("@BillNo", obj.GetValue<int>("BillNo", 0));
                    task.ExecuteNonQuerySQL(dal.UpdateBillSttSql);
                    if (task.HasBegunTransaction)
                    {
                        task.CommitTransaction();
                    }
                    resultData.CustomData = logMsg;
                    resultData.IsSuccess = true;
                }
                catch (Exception ex)
                {
                    resultData.CustomData = string.Format("盘点处理失败：{0}！", ex.Message);
                    // The message wraps ex.Message. Any exception from posting or from the SQL
                    // ends here with IsSuccess still false.
                    if (task.HasBegunTransaction)
                    {
                        task.RollbackTransaction();
                    }
                }
            }
            return resultData;
        }

        /// <summary>
        /// 获取菜单ID
        /// </summary>
        /// <returns></returns>
        protected override int GetMenuId()
        {
            return 2007;
        }

        public override IHashObject GetSysPlan()
        {
            // The default filter is the report filter data with Stt set to 2.
            IHashObject filterData = utils.ReportFilterDataBind();
            filterData["Stt"] = 2;
            return filterData;
        }

    }
}
