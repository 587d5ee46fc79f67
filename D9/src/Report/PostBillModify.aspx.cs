/*
 * Backs a page that edits the header fields of an already posted bill and reports whether the
 * bill's invoiced flag may still be changed. Initialize reads the bill type and number from
 * pageParams, asks GetInvoiceModify for the stored IsInvoice value and whether an invoice has
 * already imported the bill, and puts these flags into Context for the page. ModifyBill runs a
 * chain of checks on one connection, and each failed check returns an unsuccessful IResultData
 * with a message. It then updates the bill's own table, the detail table when the bill type has
 * one to update, and PD_ListTable in a single batch. The invoice helpers look in a current table
 * first and then in its _His counterpart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using D9.BLL;
using D9.Interface.Model;
using D9.Model;
using D9.Model.Bill;
using StructureMap;
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL.Bill;
using D9.Common;

namespace D9.Report
{
    /// <summary>
    /// 单据修改
    /// </summary>
    [Galbenia.Web.Script.NeedLogin]
    public class PostBillModify : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            // Starts at 1, so a bill that needs no invoice, or whose row is not found, is shown as
            // invoiced; GetInvoiceModify only overwrites it for purchase and sale bills.
            int ii = 1;
            var isEnable = GetInvoiceModify(ref ii);

            pageParams["IsInvoice"] = ii;

            // Only bill type 201 shows the logistics number field, matching the hard-coded check
            // in ModifyBill.
            Context["ShowLogist"] = pageParams["BillTypeID"].ToString() == "201";
            Context["obj"] = pageParams;
            Context["LabelStyle"] = D9.Common.D9Settings.LabelStyle;
            // ModifyBill applies the same rule: without this right, a date edit on the page is
            // ignored and the stored BillDate is kept.
            Context["ModifyBillDate"] = SessionManager.GetLoginUser().UserId == 1 || D9.BLL.Login.OperatorLimit.GetLimit(1710510);
            Context["IsInvoiceEnable"] = isEnable;
            Context["ElyDeptStrictMatch"] = D9.BLL.SysSet.ConfigData.GeteValue(ConfigKey.ElyDeptStrictMatch);
        }

        /// <summary>
        /// 单据修改
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [WebMethod]
        public IResultData ModifyBill(IHashObject data)
        {
            IResultData result = ObjectFactory.GetInstance<IResultData>();

            using (Task Db = new Task(SessionManager.ConnectionString))
            {
                // A frozen account set blocks every edit before any bill data is read.
                if (Db.ExecuteIntSQL("select top 1 frozen from d9ztinfo") == 1)
                {
                    result.CustomData = "当前帐套已经被冻结，不能修改单据！";
                    result.IsSuccess = false;
                    return result;
                }

                Db.AddParameter("@BillType", data["BillTypeID"]);
                // Column 0 is the bill's header table, column 1 its detail table and column 2 its
                // InOutType.
                DataRow drp = Db.ExecuteFirstRowSQL(@"SELECT BillTable,BillDetail,InOutType FROM dbo.PD_BillType WHERE BillTypeID=@BillType");

                string billTable = drp[0].ToString();
                // When InOutType is "0" no detail statement is built; otherwise the detail table
                // also gets the new date, and this text is appended after the header update as a
                // separate statement.
                string sqlprice = drp[2].ToString() == "0" ? "" : string.Format(" UPDATE {0} SET BillDate=@Billdate WHERE BillNo=@BillNo", drp[1].ToString());
                // Each statement in this method re-adds the parameters it names before it runs.
                Db.AddParameter("@BillType", data["BillTypeID"]);
                Db.AddParameter("@BillNo", data["BillNo"]);
                // Only posted rows (IsDraft=0) count, and the Red column of the first match
                // decides whether the bill was reversed.
                var chk = Db.Select(string.Format("SELECT TOP 1 Red FROM {0} WHERE BillNo=@BillNo AND IsDraft=0", billTable));
                if (chk == null || chk.Count <= 0)
                {
                    result.CustomData = "当前单据不存在！";
                    result.IsSuccess = false;
                    return result;
                }
                else if (chk[0]["Red"] != null && chk[0]["Red"] != DBNull.Value && Convert.ToInt32(chk[0]["Red"]) != 0)
                {
                    result.CustomData = "当前单据已被红字反冲,不允许进行单据修改，请确认！";
                    result.IsSuccess = false;
                    return result;
                }

                // Users without the date right cannot move the bill: the submitted BillDate is
                // replaced by the stored one, so the period check and the update both use the
                // unchanged date.
                if (!(SessionManager.GetLoginUser().UserId == 1 || D9.BLL.Login.OperatorLimit.GetLimit(1710510)))
                {
                    Db.AddParameter("@BillNo", data["BillNo"]);
                    data["BillDate"] = Db.ExecuteFirstRowSQL(string.Format("SELECT TOP 1 BillDate FROM {0} WHERE BillNo=@BillNo AND IsDraft=0", billTable))[0];
                }

                Db.AddParameter("@BillDate", data["BillDate"]);
                // Rejects a date earlier than the start of the current period row (Name '本期').
                if (Db.ExecuteIntSQL("Select Count(1) from Ss_MonthProc Where Name='本期' and StartDate>@BillDate") == 1)
                {
                    result.CustomData = "修改后单据日期不能小于本期开始日期，请确认！";
                    result.IsSuccess = false;
                    return result;
                }

                int iBillTypeID = Convert.ToInt32(data["BillTypeID"]);

                bool bInvoce = GetIsNeedInvoice(iBillTypeID);
                // Blocks only a change of the invoiced flag on a bill already pulled into an
                // invoice. bInvoce is tested first, so the invoice tables are never queried for
                // other bill types, and an unchanged flag passes even for an invoiced bill.
                if (bInvoce && Convert.ToInt16(data["IsInvoice"]) != QueryIsInvoice(Db, data["BillNo"], iBillTypeID) && QueryIsImportByInvoice(Db, data["BillNo"], iBillTypeID))
                {
                    result.CustomData = "当前单据已被开票，不能修改是否开票状态，请确认！";
                    result.IsSuccess = false;
                    return result;
                }

                string sqlLogist = "";
                if (data["BillTypeID"].ToString() == "201") //只有销售单可以设置物流单号，这里硬编码的方式处理
                {
                    sqlLogist = ",LogistBillNo=@LogistBillNo ";
                }

                // {0} is the bill table, {1} adds extra SET items and {2} is the optional detail
                // update; PD_ListTable gets the same date, department and staff values as the
                // bill.
                const string modifySql = @"UPDATE {0} SET BillDate=@Billdate,ElyID=@ElyID,DeptID=@DeptID,Summary=@Summary,Description=@Description{1} WHERE BillNo=@BillNo {2}
                             UPDATE dbo.PD_ListTable SET BillDate=@Billdate,DeptID=@DeptID,ElyID=@ElyID WHERE BillNo=@BillNo AND BillTypeID=@BillType";
                Db.AddParameter("@BillType", data["BillTypeID"]);
                Db.AddParameter("@LogistBillNo", data["LogistBillNo"]);
                Db.AddParameter("@BillNo", data["BillNo"]);
                Db.AddParameter("@Billdate", data["BillDate"]);
                Db.AddParameter("@ElyID", data["ElyID"]);
                Db.AddParameter("@DeptID", data["DeptID"]);
                Db.AddParameter("@Summary", data["Summary"]);
                Db.AddParameter("@Description", data["Description"]);
                if (bInvoce)
                {
                    // Appended after any logistics clause, so a type 201 sale bill ends up with
                    // ",LogistBillNo=@LogistBillNo  ,IsInvoice=@IsInvoice ".
                    sqlLogist += " ,IsInvoice=@IsInvoice ";
                    Db.AddParameter("@IsInvoice", data["IsInvoice"]);
                }


                // Any return value other than -1 is treated as success.
                if (Db.ExecuteNonQuerySQL(string.Format(modifySql, billTable, sqlLogist, sqlprice)) != -1)
                {
                    result.IsSuccess = true;
                }
                else
                {
                    result.CustomData = "修改单据失败！";
                    result.IsSuccess = false;
                }

            }

            return result;

        }

        #region 精确搜索

        /// <summary>
        /// 精确搜索
        /// </summary>
        /// <param name="pageParam"></param>
        /// <returns></returns>
        [WebMethod(true)]
        public IHashObject ExactEtype(IHashObject pageParam)
        {
            return new BillParentBLL().ExactEtype(pageParam);
        }

        /// <summary>
        /// 精确搜索部门获取信息
        /// </summary>
        /// <param name="pageParam"></param>
        /// <returns></returns>
        [WebMethod(true)]
        public IHashObject ExactDtype(IHashObject pageParam)
        {
            return new BillParentBLL().ExactDtype(pageParam);
        }

        #endregion

        /// <summary>
        /// 是否允许当前单据可以修改
        /// </summary>
        /// <param name="isInvoice"></param>
        /// <returns></returns>
        private bool GetInvoiceModify(ref int isInvoice)
        {
            using (Task Db = new Task(SessionManager.ConnectionString))
            {
                BillType billType;
                string BillTypeID = pageParams["BillTypeID"].ToString();

                // Enum.TryParse accepts any integer string, even one that names no member, so the
                // GetIsNeedInvoice check below is what limits this to the four invoice bill types.
                if (!Enum.TryParse(BillTypeID, out billType))
                {
                    return false;
                }

                //是否采购和销售单据
                if (!GetIsNeedInvoice((int)billType))
                {
                    return false;
                }

                // Passes the stored flag back through the ref parameter before the import check
                // runs.
                isInvoice = QueryIsInvoice(Db, pageParams["BillNo"], (int)billType);

                // Editable only when no invoice detail row, current or historical, refers to this
                // bill.
                return !QueryIsImportByInvoice(Db, pageParams["BillNo"], (int)billType);
            }
        }


        /// <summary>
        /// 查询数据是否已发票导入
        /// </summary>
        /// <remarks>true：已经导入，不能修改  false：未导入，可以进行修改</remarks>
        private bool QueryIsImportByInvoice(Task Db, object BillNo, int billType)
        {
            string sTableName = string.Empty;
            string sBillFeild = string.Empty;
            // Only the four invoice bill types pick a table here; the callers check
            // GetIsNeedInvoice before calling.
            if (billType == (int)BillType.BuyBill || billType == (int)BillType.BuyBackBill)
            {
                sTableName = "MF_PchInvoiceDetail";
                sBillFeild = "PchBillNo";
            }
            else if (billType == (int)BillType.SaleBill || billType == (int)BillType.SaleBackBill)
            {
                sTableName = "MF_SellInvoiceDetail";
                sBillFeild = "SellBillNo";
            }

            Db.AddParameter("@BillNo", BillNo);
            Db.AddParameter("@BillType", billType);

            // Looks in the current detail table first and falls back to the _His table only when
            // nothing was found there.
            int iRetValue = Db.ExecuteIntSQL(string.Format(queryImportSql, sTableName, string.Empty, sBillFeild));
            if (iRetValue == 0)
            {
                Db.AddParameter("@BillNo", BillNo);
                Db.AddParameter("@BillType", billType);

                iRetValue = Db.ExecuteIntSQL(string.Format(queryImportSql, sTableName, "_His", sBillFeild));
            }

            return iRetValue > 0;
        }

        /// <summary>
        /// Returns the bill's stored IsInvoice value, trying the bill table and then its _His copy;
        /// it returns 1 when the bill type has no PD_BillType row or the bill is in neither table.
        /// </summary>
        private int QueryIsInvoice(Task Db, object BillNo, int billType)
        {
            Db.AddParameter("@BillType", billType);
            var tableInfo = Db.SelectFirstRow(queryTableName);
            if (tableInfo == null)
            {
                return 1;
            }

            Db.AddParameter("@BillNo", BillNo);
            Db.AddParameter("@BillType", billType);
            var resultInfo = Db.SelectFirstRow(string.Format(queryIsInvoiceSql, tableInfo["BillTable"], string.Empty));
            if (resultInfo == null)
            {
                Db.AddParameter("@BillNo", BillNo);
                Db.AddParameter("@BillType", billType);
                resultInfo = Db.SelectFirstRow(string.Format(queryIsInvoiceSql, tableInfo["BillTable"], "_His"));
            }

            if (resultInfo == null)
            {
                return 1;
            }

            return Convert.ToInt16(resultInfo["IsInvoice"]);
        }


        /// <summary>
        /// 是否需要开票
        /// </summary>
        /// <param name="billType"></param>
        /// <returns></returns>
        private bool GetIsNeedInvoice(int billType)
        {
            //采购、采购退、销售、销售退
            return billType == (int) BillType.BuyBill
                   || billType == (int) BillType.BuyBackBill
                   || billType == (int) BillType.SaleBill
                   || billType == (int) BillType.SaleBackBill;
        }




        /// <summary>
        /// {0} is the invoice detail table, {1} an empty or "_His" suffix, and {2} the column that
        /// holds the bill number.
        /// </summary>
        private const string queryImportSql = @"SELECT COUNT(1) FROM dbo.{0}{1} WHERE {2} = @BillNo AND BillType = @BillType ";
        /// <summary>
        /// {0} is the BillTable from PD_BillType and {1} the optional "_His" suffix.
        /// </summary>
        private const string queryIsInvoiceSql = @"SELECT IsInvoice FROM dbo.{0}{1} WHERE BillNo = @BillNo";
        private const string queryTableName = @"SELECT BillTable FROM dbo.PD_BillType WHERE BillTypeID = @BillType";
    }
}
