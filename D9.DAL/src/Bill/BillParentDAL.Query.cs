/*
 * Serves the lookups that bill and report pages share: exact base-info search, bill numbers,
 * paging between bills, loading and deleting bills, goods and trading-unit data, last-selected
 * base info, and WeChat payment records. Each method queues its parameters on the shared Db with
 * AddParameter, or passes an IHashObject of page values, just before the one statement or
 * procedure that uses them. Results come back as DataTables, single rows converted by
 * DbHelper.DataRowToObject, or scalars. An empty result, a DBNull or a missing row maps to a
 * default such as 0, false, an empty string or null, except in GetBillCode, which throws.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galbenia.Web.Script;
using D9.DAL.BaseInfo;
using D9.Model.Bill;

namespace D9.DAL.Bill
{
    /// <summary>
    /// 单据页面、报表页面共用的查询（BillParentBLL）
    /// </summary>
    public partial class BillParentDAL
    {
        #region 精确查找基本资料

        /// <summary>
        /// 按录入的编号/名称精确查找基本资料：选择器的过程（如 UP_BD_TCPtypeList）取第一页。
        /// 只找到一条时返回这一条（RowCount 为 1），否则只有 RowCount。
        /// </summary>
        /// <param name="procedureName">选择器的过程</param>
        /// <param name="pageParam">页面的查找条件（ExactSearchStr、SearchStr 及选择器的过滤条件）</param>
        public IHashObject ExactQuery(string procedureName, IHashObject pageParam)
        {
            // The page values are copied into a new HashObject, so the paging keys and defaults
            // set below never change the caller's pageParam.
            IHashObject param = new HashObject();
            if (pageParam != null)
            {
                foreach (KeyValuePair<string, object> pair in pageParam)
                {
                    param[pair.Key] = pair.Value;
                }
            }
            // Only the first page is requested, with PageSize 2, because two rows are enough to
            // tell one match from several. A search matching 5 items returns at most 2 rows.
            param["PageNo"] = 1;
            param["PageSize"] = 2;
            // The missing search keys get defaults so the selector procedure always receives them.
            // Values the page already supplied are kept as they are.
            if (!param.ContainsKey("SearchStr"))
            {
                param["SearchStr"] = "";
            }
            if (!param.ContainsKey("ExactSearchStr"))
            {
                param["ExactSearchStr"] = "";
            }
            if (!param.ContainsKey("ShowStopped"))
            {
                param["ShowStopped"] = false;
            }
            DataTable table = Db.ExecuteProcedure(procedureName, param);
            // The number of returned rows (0, 1 or 2) is the fallback count, used when the
            // procedure gives no rowcount column.
            int rowCount = table.Rows.Count;
            // If the first row has a non-null rowcount column, that total count of matches
            // replaces the row count. A search matching 7 items then reports 7, not the 2 rows
            // fetched. With no rows, the count stays 0.
            if (rowCount > 0 && table.Columns.Contains("rowcount") && !(table.Rows[0]["rowcount"] is DBNull))
            {
                rowCount = Convert.ToInt32(table.Rows[0]["rowcount"]);
            }
            // Only a single match returns the row's fields. With 0 or several matches, the result
            // holds RowCount alone, so callers must check RowCount before reading fields.
            IHashObject result = rowCount == 1 ? DbHelper.DataRowToObject(table.Rows[0]) : new HashObject();
            result["RowCount"] = rowCount;
            return result;
        }

        #endregion

        #region 单据编号、翻页、加载、删除

        /// <summary>
        /// 下一个单据编号（不含单据类型的前缀）；条件：BillType、BillDate、Type（3 时由过程报编号重复）
        /// </summary>
        public string GetBillCode(IHashObject condition)
        {
            // The condition's keys go straight to the procedure as its parameters.
            DataTable table = Db.ExecuteProcedure("UP_PD_GetBillCode", condition);
            // An empty result or a NULL first cell throws a plain Exception instead of returning
            // an empty code.
            if (table.Rows.Count == 0 || table.Rows[0][0] is DBNull)
            {
                throw new Exception("取单据编号失败！");
            }
            return Convert.ToString(table.Rows[0][0]);
        }

        /// <summary>
        /// 单据编号是否允许修改（SS_BillCodeSet.IsAllowModify）
        /// </summary>
        public bool GetBillCodeAllowModify(int billType)
        {
            Db.AddParameter("@BillTypeID", billType);
            DataRow row = Db.ExecuteFirstRowSQL("SELECT IsAllowModify FROM SS_BillCodeSet WHERE BillTypeID = @BillTypeID");
            // A missing setting row, a NULL value, or any value other than 1 all mean false.
            return row != null && !(row[0] is DBNull) && Convert.ToInt32(row[0]) == 1;
        }

        /// <summary>
        /// 单据是否使用多仓库（SS_BillMultiWhsSet.IsUseMultiWhs）
        /// </summary>
        public bool GetBillUseMultiWhs(int billType)
        {
            Db.AddParameter("@BillTypeID", billType);
            DataRow row = Db.ExecuteFirstRowSQL("SELECT IsUseMultiWhs FROM SS_BillMultiWhsSet WHERE BillTypeID = @BillTypeID");
            // As in GetBillCodeAllowModify, only a stored 1 gives true, and a missing row or NULL
            // gives false.
            return row != null && !(row[0] is DBNull) && Convert.ToInt32(row[0]) == 1;
        }

        /// <summary>
        /// 上一张/下一张单据的 BillNo；没有时为 0
        /// </summary>
        public long GetPageBillNo(PageBillNoModel model)
        {
            // BaseInfoSql.ToParams turns the model's fields into the procedure's parameters.
            DataTable table = Db.ExecuteProcedure("UP_PD_GetPageBillNo", BaseInfoSql.ToParams(model));
            // An empty result or NULL gives 0, which callers treat as "no neighbouring bill".
            if (table.Rows.Count == 0 || table.Rows[0][0] is DBNull)
            {
                return 0;
            }
            return Convert.ToInt64(table.Rows[0][0]);
        }

        /// <summary>
        /// 加载单据：单据页面给出的过程，结果为表头、明细 ... 各表
        /// </summary>
        public DataTable[] LoadBill(long billNo, string procedureName)
        {
            // The chosen procedure gets only @BillNo and may return several result sets, which
            // ExecuteProcedureEx returns as an array in procedure order.
            Db.AddParameter("@BillNo", billNo);
            // The bill page binds its fields (BillCode, a line's GoodsID ...) by the names the procedure gives.
            bool lower = Db.FieldNameToLower;
            Db.FieldNameToLower = false;
            try
            {
                return Db.ExecuteProcedureEx(procedureName);
            }
            finally
            {
                // The finally block restores the saved FieldNameToLower setting even if the
                // procedure throws, so later calls on the shared Db keep their usual name casing.
                Db.FieldNameToLower = lower;
            }
        }

        /// <summary>
        /// 红字反冲一张已过账的单据：过程返回 0 为成功，否则为错误码，msg 为说明
        /// </summary>
        public int RedBackBill(int billType, long billNo, int operatorID, out string msg)
        {
            // BillProcedure adds @BillTypeID, @BillNo and @OperatorID, then reads the procedure's
            // return value and its @ErrMsg output.
            return BillProcedure("UP_PD_RedBackBill", billType, billNo, operatorID, out msg);
        }

        /// <summary>
        /// 删除草稿单据（BillNo、BillTypeID、OperatorID）；过程返回 0 为删除成功
        /// </summary>
        public bool DeleteDraftBill(IHashObject param)
        {
            // Only a return value of 0 gives true. Any other code becomes false, and no message is
            // read.
            return Db.ExecuteReturnValueProcedure("UP_PD_DeleteDraftBill", param) == 0;
        }

        #endregion

        #region 商品、往来单位

        /// <summary>
        /// 往来单位的商品编码（BD_Goods_NO）：GoodsIDs 为逗号分隔的商品ID
        /// </summary>
        public IHashObjectList GetGoodsBtypeNo(int btypeID, string goodsIDs)
        {
            // One parameter name (@G0, @G1 ...) is made for each parseable ID, so the IN list
            // stays fully parameterized. For example, "12, x,7" gives @G0 = 12 and @G1 = 7, and
            // "x" is skipped.
            List<string> names = new List<string>();
            // A null goodsIDs is treated as an empty string. That splits into a single empty part,
            // which fails TryParse.
            foreach (string part in (goodsIDs ?? string.Empty).Split(','))
            {
                int goodsID;
                if (int.TryParse(part.Trim(), out goodsID))
                {
                    string name = "@G" + names.Count;
                    names.Add(name);
                    Db.AddParameter(name, goodsID);
                }
            }
            // With no valid ID, an empty list is returned without a query. Because @BTypeID is
            // added only after this check, no parameter is left queued on Db.
            if (names.Count == 0)
            {
                return new HashObjectList();
            }
            Db.AddParameter("@BTypeID", btypeID);
            // string.Format inserts only the generated parameter names into the SQL, never the
            // caller's input.
            return Db.Select(string.Format("SELECT BTypeID, GoodsID, GoodsNO FROM BD_Goods_NO WHERE BTypeID = @BTypeID AND GoodsID IN ({0})", string.Join(",", names)));
        }

        /// <summary>
        /// 往来单位的一个商品编码；没有时为空串
        /// </summary>
        public string GetGoodsBtypeNo(int btypeID, int goodsID)
        {
            Db.AddParameter("@BTypeID", btypeID);
            Db.AddParameter("@GoodsID", goodsID);
            DataRow row = Db.ExecuteFirstRowSQL("SELECT GoodsNO FROM BD_Goods_NO WHERE BTypeID = @BTypeID AND GoodsID = @GoodsID");
            // A missing row gives an empty string, and a NULL GoodsNO also converts to an empty
            // string through Convert.ToString.
            return row == null ? string.Empty : Convert.ToString(row[0]);
        }

        /// <summary>
        /// 操作员是否可用这个往来单位（全部单位权限，或在他的单位权限中）
        /// </summary>
        public bool HasBtypeLimit(int userID, long btypeID)
        {
            Db.AddParameter("@UserID", userID);
            Db.AddParameter("@BTypeID", btypeID);
            // The query returns 1 when UF_BD_IsAllBtypeLimit gives 2 for the user, or when the
            // unit is in UF_BD_BtypeLimit for that user. Otherwise it returns 0, which becomes
            // false.
            return Db.ExecuteIntSQL(@"SELECT CASE WHEN dbo.UF_BD_IsAllBtypeLimit(@UserID) = 2 THEN 1
                                      WHEN EXISTS(SELECT 1 FROM dbo.UF_BD_BtypeLimit(@UserID) WHERE BTypeID = @BTypeID) THEN 1 ELSE 0 END") == 1;
        }

        /// <summary>
        /// 单据的收付款账户（PD_MulAccounts）
        /// </summary>
        public IHashObjectList GetQueryAtype(int billNo, int billTypeID)
        {
            Db.AddParameter("@BillNo", billNo);
            Db.AddParameter("@BillTypeID", billTypeID);
            // The LEFT JOIN keeps an account line even when its FinanceID has no BD_Finance row.
            // FinanceName is then NULL.
            return Db.Select(@"SELECT m.BillTypeID, m.BillNo, m.FinanceID, m.Total, f.FinanceName FROM dbo.PD_MulAccounts m
                               LEFT JOIN BD_Finance f ON f.FinanceID = m.FinanceID WHERE m.BillTypeID = @BillTypeID AND m.BillNo = @BillNo");
        }

        /// <summary>
        /// 商品资料
        /// </summary>
        public DataTable GetGoodsDataByID(int goodsID)
        {
            Db.AddParameter("@GoodsID", goodsID);
            return Db.ExecuteSQL("SELECT * FROM BD_Goods WHERE GoodsID = @GoodsID");
        }

        /// <summary>
        /// 商品图片
        /// </summary>
        public DataTable GetGoodsGraph(string goodsID)
        {
            // The procedure runs with this single queued @GoodsID parameter.
            Db.AddParameter("@GoodsID", goodsID);
            return Db.ExecuteProcedure("UP_BD_QueryGoodsGraph");
        }

        /// <summary>
        /// 条码录入：按条码取商品（或自定义项）
        /// </summary>
        public IHashObject BarCodeInput(IHashObject pageParam)
        {
            DataTable table = Db.ExecuteProcedure("UP_BD_BarCodeInput", pageParam);
            // The result is null when no goods match the code, so callers must check for null
            // before reading fields.
            return table.Rows.Count == 0 ? null : DbHelper.DataRowToObject(table.Rows[0]);
        }

        /// <summary>
        /// 商品的价格（单据、往来单位、单位、价格类型等条件）
        /// </summary>
        public IHashObject GetPrice(IHashObject pageParam)
        {
            // Only the first price row is used, and the result is null when the procedure returns
            // none.
            DataTable table = Db.ExecuteProcedure("UP_PD_QueryGoodsPrice", pageParam);
            return table.Rows.Count == 0 ? null : DbHelper.DataRowToObject(table.Rows[0]);
        }

        /// <summary>
        /// 一个商品行按过程的结果补上字段（默认库位、串号的规格单位、批次 ...）
        /// </summary>
        public IHashObject QueryGoodsRow(string procedureName, IHashObject values)
        {
            // The caller chooses the procedure. Only the first row becomes fields, and the result
            // is null when there are no rows.
            DataTable table = Db.ExecuteProcedure(procedureName, values);
            return table.Rows.Count == 0 ? null : DbHelper.DataRowToObject(table.Rows[0]);
        }

        /// <summary>
        /// 一个商品行的结果表（批次汇总等）
        /// </summary>
        public DataTable QueryGoodsTable(string procedureName, IHashObject values)
        {
            // Unlike QueryGoodsRow, the whole result table is returned.
            return Db.ExecuteProcedure(procedureName, values);
        }

        /// <summary>
        /// 价格名称（BD_PriceName）
        /// </summary>
        public DataTable GetPriceNames()
        {
            return Db.ExecuteSQL("SELECT PriceID, DisplayName FROM BD_PriceName ORDER BY PriceID");
        }

        /// <summary>
        /// 往来单位的应收（QmAR）或应付（QmAP）余额（BD_ARAP）
        /// </summary>
        public decimal GetArapTotal(int btypeID, bool receivable)
        {
            Db.AddParameter("@BTypeID", btypeID);
            // Every BD_ARAP row of the unit is summed. ISNULL makes a unit with no rows give 0
            // instead of NULL.
            string sql = receivable
                ? "SELECT ISNULL(SUM(QmAR), 0) FROM BD_ARAP WHERE BTypeID = @BTypeID"
                : "SELECT ISNULL(SUM(QmAP), 0) FROM BD_ARAP WHERE BTypeID = @BTypeID";
            DataRow row = Db.ExecuteFirstRowSQL(sql);
            return row == null || row[0] is DBNull ? 0 : Convert.ToDecimal(row[0]);
        }

        #endregion

        #region 最后选择的基本资料、默认仓库

        /// <summary>
        /// 记下操作员最后选择的基本资料（OT_LastSelectedBaseInfo）
        /// </summary>
        public void SaveLastSelectBaseInfo(int operatorID, int baseType, int baseID)
        {
            Db.AddParameter("@OperatorID", operatorID);
            Db.AddParameter("@BaseType", baseType);
            Db.AddParameter("@BaseID", baseID);
            // This is an upsert that keeps one row per operator and BaseType. Saving again
            // overwrites BaseID instead of adding a row.
            Db.ExecuteNonQuerySQL(@"IF EXISTS(SELECT 1 FROM OT_LastSelectedBaseInfo WHERE OperatorID = @OperatorID AND BaseType = @BaseType)
                                        UPDATE OT_LastSelectedBaseInfo SET BaseID = @BaseID WHERE OperatorID = @OperatorID AND BaseType = @BaseType
                                    ELSE
                                        INSERT INTO OT_LastSelectedBaseInfo (OperatorID, BaseType, BaseID) VALUES (@OperatorID, @BaseType, @BaseID)");
        }

        /// <summary>
        /// 默认仓库：操作员最后选择的仓库（BaseType 4）；没有时为 null
        /// </summary>
        public IHashObject GetDefaultStock(int operatorID)
        {
            Db.AddParameter("@OperatorID", operatorID);
            Db.AddParameter("@BaseType", 4);
            // The inner join drops the saved choice when that warehouse no longer exists in
            // BD_Whs, so the result is then null as well.
            return Db.SelectFirstRow(@"SELECT w.WhsID, w.WhsName FROM OT_LastSelectedBaseInfo l INNER JOIN BD_Whs w ON w.WhsID = l.BaseID
                                       WHERE l.OperatorID = @OperatorID AND l.BaseType = @BaseType");
        }

        #endregion

        #region 微信支付

        /// <summary>
        /// 单据的微信支付合计（PD_WeiXinAccounts 中支付成功的）
        /// </summary>
        public IHashObject GetWXTotal(int billType, long billNo)
        {
            Db.AddParameter("@BillType", billType);
            Db.AddParameter("@BillNo", billNo);
            // Only rows with PayStatus = 1 are counted. Because the aggregate always yields one
            // row, a bill with no payments gets Total 0 and PayCount 0.
            return Db.SelectFirstRow("SELECT ISNULL(SUM(Total), 0) AS Total, COUNT(1) AS PayCount FROM PD_WeiXinAccounts WHERE BillTypeID = @BillType AND BillNo = @BillNo AND PayStatus = 1");
        }

        /// <summary>
        /// 单据的微信支付记录
        /// </summary>
        public IHashObjectList GetWXPayLog(int billType, long billNo)
        {
            Db.AddParameter("@BillType", billType);
            Db.AddParameter("@BillNo", billNo);
            // All records are returned, whatever their PayStatus.
            return Db.Select("SELECT * FROM PD_WeiXinAccounts WHERE BillTypeID = @BillType AND BillNo = @BillNo");
        }

        /// <summary>
        /// 设置单据的微信收款账户（flag：0 单据页面，1 已过账单据）
        /// </summary>
        public void SetWXPayAccount(int billType, long billNo, int flag)
        {
            Db.AddParameter("@BillTypeID", billType);
            Db.AddParameter("@BillNo", billNo);
            Db.AddParameter("@Flag", flag);
            // Any result the procedure returns is ignored.
            Db.ExecuteProcedure("UP_PD_SetWeiXinAccount");
        }

        #endregion
    }
}
