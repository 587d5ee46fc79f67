/*
 * Creates a purchase order or a purchase bill from suggestion rows. The two public methods differ
 * only in the header and detail procedure names they pass to SaveBill. SaveBill opens a
 * transaction on Db and runs the header procedure with param. It takes the new BillNo from the
 * first cell, then runs the detail procedure for each item row that belongs to the header's
 * BTypeID, and commits. An empty header result rolls back and returns a failure. An exception
 * rolls back any open transaction and is rethrown.
 */
using System;
using System.Collections;
using System.Data;
using Galbenia.Web.Script;
using D9.Interface.Model;

namespace D9.DAL.Report.Buy
{
    /// <summary>
    /// 由采购建议生成采购订单（订单类型 100）或采购单（101）：一张单据一个往来单位，
    /// 单据和它的明细在一个事务中写入。
    /// </summary>
    public class BuyPchBillDAL : DALParent
    {
        /// <summary>
        /// 生成采购订单
        /// </summary>
        /// <param name="param">表头：BillCode、BTypeID、Creator、WhsID、ElyID、DeptID</param>
        /// <param name="itemsDetails">商品行（IHashObject）</param>
        /// <param name="radioPrice">取价方式</param>
        /// <param name="radioUnit">取单位方式</param>
        public IResultData SavePchOrdBill(IHashObject param, IList itemsDetails, int radioPrice, int radioUnit)
        {
            return SaveBill("UP_PD_CreatePchOrdBill", "UP_PD_CreatePchOrdDetail", param, itemsDetails, radioPrice, radioUnit);
        }

        /// <summary>
        /// 生成采购单
        /// </summary>
        public IResultData SavePchBill(IHashObject param, IList itemsDetails, int radioPrice, int radioUnit)
        {
            return SaveBill("UP_PD_CreatePchBill", "UP_PD_CreatePchDetail", param, itemsDetails, radioPrice, radioUnit);
        }

        /// <summary>
        /// 写表头（过程返回 BillNo）再写这个往来单位的商品行；商品行的 DefaultBtypeID 不是本单位的不写
        /// </summary>
        private IResultData SaveBill(string indexProcedure, string detailProcedure, IHashObject param, IList itemsDetails, int radioPrice, int radioUnit)
        {
            IResultData result = new ResultData();
            // BTypeID must be present and convertible to int. Otherwise Convert throws before any
            // transaction begins.
            int btypeID = Convert.ToInt32(param["BTypeID"]);
            Db.BeginTransaction();
            try
            {
                DataTable index = Db.ExecuteProcedure(indexProcedure, param);
                // A header procedure that returns no row, or a DBNull first cell, counts as
                // failure. The transaction is rolled back and BillCode is named in the message.
                if (index.Rows.Count == 0 || index.Rows[0][0] is DBNull)
                {
                    Db.RollbackTransaction();
                    result.IsSuccess = false;
                    result.CustomData = string.Format("单据【{0}】生成失败", param["BillCode"]);
                    return result;
                }
                long billNo = Convert.ToInt64(index.Rows[0][0]);
                int rowNo = 0;
                // Each item is cast to IHashObject. An item of another type throws, which rolls
                // back the whole bill in the catch.
                foreach (IHashObject item in itemsDetails)
                {
                    object defaultBtype;
                    // Rows with a null or empty DefaultBtypeID go into every bill. For example,
                    // with btypeID 7 a row whose DefaultBtypeID is 9 is skipped, while a row with
                    // "" is written.
                    if (item.TryGetValue("DefaultBtypeID", out defaultBtype) && defaultBtype != null
                        && Convert.ToString(defaultBtype) != string.Empty && Convert.ToInt32(defaultBtype) != btypeID)
                    {
                        continue;
                    }
                    // The values are copied so the caller's item hash is left unchanged. The
                    // assignments below replace any same-named keys that came from item.
                    IHashObject values = new HashObject();
                    foreach (System.Collections.Generic.KeyValuePair<string, object> pair in item)
                    {
                        values[pair.Key] = pair.Value;
                    }
                    values["BillNo"] = billNo;
                    // RowNo counts only the rows actually written, so it runs 1, 2, 3 without gaps
                    // left by skipped rows.
                    values["RowNo"] = ++rowNo;
                    values["BTypeID"] = btypeID;
                    values["WhsID"] = param["WhsID"];
                    values["RadioPrice"] = radioPrice;
                    values["RadioUnit"] = radioUnit;
                    Db.ExecuteProcedure(detailProcedure, values);
                }
                Db.CommitTransaction();
                result.IsSuccess = true;
                result.CustomData = param["BillCode"];
            }
            catch
            {
                // Rolls back only while a transaction is still open. The exception is then
                // rethrown, so the caller sees it instead of a result.
                if (Db.HasBegunTransaction)
                {
                    Db.RollbackTransaction();
                }
                throw;
            }
            return result;
        }
    }
}
