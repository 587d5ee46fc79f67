/*
 * Handles stock-count bills after they are saved. Delete opens its own connection and refuses
 * bills that are missing or already processed. GetBill turns the rows of the count-difference
 * procedure into loss or overflow bill models, grouped by bill type and warehouse.
 * UpdateStockBillNo then links each generated bill back to its count bill. GetBill and
 * UpdateStockBillNo both run on a Task owned by the caller, so they use the caller's connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.DAL;
using D9.DAL.Bill;
using D9.Interface.Model;
using D9.Model.Bill.Stock;

namespace D9.BLL.Bill.Stock
{
    /// <summary>
    /// 盘点单的处理：状态（Stt：1 已处理）、删除、按盘点差异生成报损/报溢单，并把生成的单据记在盘点单上
    /// </summary>
    public class StockCheckDAL : DALParent
    {
        /// <summary>
        /// 盘点单的处理状态（参数 @BillNo，返回 Stt 一行；盘点单不存在时无行）
        /// </summary>
        public readonly string QueryBillSttSql = "EXEC UP_PD_QueryStockCheckStt @BillNo = @BillNo";

        /// <summary>
        /// 改盘点单的处理状态（参数 @Stt、@BillNo）
        /// </summary>
        public readonly string UpdateBillSttSql = "EXEC UP_PD_UpdateStockCheckStt @BillNo = @BillNo, @Stt = @Stt";

        public StockCheckDAL()
        {
        }

        /// <param name="connString">连接字符串</param>
        /// <param name="cacheName">缓存配置名</param>
        public StockCheckDAL(string connString, string cacheName)
            : base(connString, cacheName)
        {
        }

        /// <summary>
        /// 删除未处理的盘点单（obj 的 BillNo）
        /// </summary>
        public IResultData Delete(IHashObject obj)
        {
            IResultData result = new ResultData();
            using (Task task = new Task(this.ConnString))
            {
                // A missing BillNo is sent as 0.
                task.AddParameter("@BillNo", obj.GetValue<long>("BillNo", 0));
                DataRow row = task.ExecuteFirstRowSQL(QueryBillSttSql);
                // A refusal returns without setting IsSuccess and puts the reason in CustomData,
                // not in Msg.
                if (row == null)
                {
                    result.CustomData = "该盘点单不存在！";
                    return result;
                }
                // Only Stt 1 blocks deletion; any other status value lets the delete go ahead.
                if (Convert.ToInt16(row["Stt"]) == 1)
                {
                    result.CustomData = "已盘点处理的盘点单不能删除！";
                    return result;
                }
                // The parameter is added again before the delete procedure instead of reusing the
                // one sent with the status query.
                task.AddParameter("@BillNo", obj.GetValue<long>("BillNo", 0));
                task.ExecuteNonQueryProcedure("UP_PD_DeleteStockCheck");
                result.IsSuccess = true;
            }
            return result;
        }

        /// <summary>
        /// 按盘点单（obj 的 BillNo、CreatorID、AutoRemark）的盘点差异生成的报损、报溢单：每种单据类型（BillTypeID）、
        /// 每个仓库一张，过程的每行是一个商品行
        /// </summary>
        public List<MinusStockBillModel> GetBill(Task task, IHashObject obj)
        {
            // The keys of obj are passed as the procedure's parameters.
            DataTable rows = task.ExecuteProcedure("UP_PD_QueryStockCheckDiff", obj);
            List<MinusStockBillModel> bills = new List<MinusStockBillModel>();
            Dictionary<string, MinusStockBillModel> byKind = new Dictionary<string, MinusStockBillModel>();
            BillParentDAL billDal = new BillParentDAL();
            billDal.Db = task;
            // Example: two rows with BillTypeID 7 and WhsID 3, one with Qty 2 and cost total 20
            // and one with Qty 3 and cost total 45, both fall under key 7_3. They build one bill
            // with BillQty 5 and Total 65. A row with WhsID 4 starts a second bill.
            foreach (DataRow row in rows.Rows)
            {
                int billType = Value<int>(row, "BillTypeID");
                int whsID = Value<int>(row, "WhsID");
                // The underscore keeps type and warehouse apart, so type 1 with warehouse 23
                // (1_23) differs from type 12 with warehouse 3 (12_3).
                string key = billType + "_" + whsID;
                MinusStockBillModel bill;
                // The list keeps bills in the order their first row appears; the dictionary only
                // finds a bill that already exists.
                if (!byKind.TryGetValue(key, out bill))
                {
                    bill = new MinusStockBillModel();
                    bill.BillType = billType;
                    bill.WhsID = whsID;
                    // This bill date is also sent with the code request below.
                    bill.BillDate = DateTime.Now;
                    bill.IsDraft = 0;
                    bill.CreatorID = obj.GetValue<int>("CreatorID", 0);
                    // Handler and department come from the first row of the group only; later
                    // rows' values are ignored.
                    bill.ElyID = Value<int>(row, "ElyID");
                    bill.DeptID = Value<int>(row, "DeptID");
                    IHashObject condition = new HashObject();
                    condition["BillType"] = billType;
                    condition["BillDate"] = bill.BillDate;
                    // Each new group gets its code through a BillParentDAL that shares the
                    // caller's task, one request per type-and-warehouse group.
                    bill.BillCode = billDal.GetBillCode(condition);
                    byKind[key] = bill;
                    bills.Add(bill);
                }
                MinusStockBillDetail detail = new MinusStockBillDetail();
                detail.GoodsID = Value<int>(row, "GoodsID");
                // A missing or null GoodsName becomes empty text, because Value returns null for
                // strings.
                detail.GoodsName = Value<string>(row, "GoodsName") ?? string.Empty;
                detail.UnitID = Value<int>(row, "UnitID");
                detail.Qty = Value<decimal>(row, "Qty");
                // Each detail carries the group's warehouse, which matches its header.
                detail.WhsID = whsID;
                detail.WhsPtID = Value<int>(row, "WhsPtID");
                detail.Ppt1ID = Value<int>(row, "Ppt1ID");
                detail.Ppt2ID = Value<int>(row, "Ppt2ID");
                detail.GoodsCostPrice = Value<decimal>(row, "GoodsCostPrice");
                detail.GoodsCostTotal = Value<decimal>(row, "GoodsCostTotal");
                bill.Details.Add(detail);
                bill.BillQty += detail.Qty;
                bill.Total += detail.GoodsCostTotal;
            }
            return bills;
        }

        /// <summary>
        /// 把生成的报损/报溢单记在盘点单 bno 上；过程返回大于 0 时已记下
        /// </summary>
        public bool UpdateStockBillNo(long bno, MinusStockBillModel bill, Task task)
        {
            // GetBill never sets bill.BillNo, so this sends whatever value the caller has assigned
            // by now.
            task.AddParameter("@BillNo", bno);
            task.AddParameter("@BillTypeID", bill.BillType);
            task.AddParameter("@LSBillNo", bill.BillNo);
            task.AddParameter("@LSBillCode", bill.BillCode);
            // A return value of 0 or less reports false.
            return task.ExecuteReturnValueProcedure("UP_PD_UpdateStockCheckBillNo") > 0;
        }

        /// <summary>
        /// 行中一列的值；没有这一列或为空时是默认值
        /// </summary>
        private static T Value<T>(DataRow row, string column)
        {
            // Checking the column first lets the procedure leave columns out; for example, a
            // result without DeptID gives DeptID 0.
            if (!row.Table.Columns.Contains(column) || row[column] is DBNull)
            {
                return default(T);
            }
            // ChangeType converts between numeric types, so a decimal column read as int is
            // converted; a value that cannot be converted throws.
            return (T)Convert.ChangeType(row[column], typeof(T));
        }
    }
}
