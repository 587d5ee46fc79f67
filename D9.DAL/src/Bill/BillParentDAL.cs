/*
 * Provides the data access shared by every bill type: base-info existence checks, duplicate
 * bill-code checks, audit settings, posting through stored procedures, member-card changes, and
 * protected save helpers that derived bill DALs call. A save follows a fixed order. SaveBillIndex
 * writes the header and stores the returned BillNo on the model. SaveBillDetails then stamps each
 * line with that BillNo and a RowNo and stores its DID. SaveSerials needs those DIDs.
 * SaveMulAccounts and SaveBillScore delete the bill's rows and insert them again. Posting and
 * red-back go through BillProcedure and ExecuteWithErrMsg, which return the procedure's return
 * value and its @ErrMsg text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.DAL.BaseInfo;
using D9.Model.Bill;
using D9.Model.Bill.Accounts;
using D9.Model.Vip;

namespace D9.DAL.Bill
{
    /// <summary>
    /// 单据的公共数据访问：保存过账的检查、审核设置、过账过程、会员卡变动，
    /// 以及单据页面、报表页面共用的查询（BillParentBLL）。各单据的 DAL 从它派生。
    /// </summary>
    public partial class BillParentDAL : DALParent
    {
        public BillParentDAL()
        {
        }

        public BillParentDAL(Task db)
            : base(db)
        {
        }

        #region 基本资料检查

        /// <summary>
        /// 单据检查的基本资料种类
        /// </summary>
        public enum BaseKind
        {
            Etype,
            Dtype,
            Btype,
            Ktype,
            Ptype,
            Finance
        }

        /// <summary>
        /// 基本资料的名称；不存在时为 null
        /// </summary>
        public string GetBaseName(BaseKind kind, int id)
        {
            string sql;
            switch (kind)
            {
                case BaseKind.Etype:
                    sql = "SELECT ElyName FROM BD_Employee WHERE ElyID = @ID";
                    break;
                case BaseKind.Dtype:
                    sql = "SELECT DeptName FROM BD_Dept WHERE DeptID = @ID";
                    break;
                case BaseKind.Btype:
                    sql = "SELECT BTypeName FROM BD_Btype WHERE BTypeID = @ID";
                    break;
                case BaseKind.Ktype:
                    sql = "SELECT WhsName FROM BD_Whs WHERE WhsID = @ID";
                    break;
                case BaseKind.Ptype:
                    sql = "SELECT GoodsName FROM BD_Goods WHERE GoodsID = @ID";
                    break;
                // Finance is the default branch, so any BaseKind value outside the listed cases
                // also queries BD_Finance.
                default:
                    sql = "SELECT FinanceName FROM BD_Finance WHERE FinanceID = @ID";
                    break;
            }
            // Every branch uses the same single @ID parameter, added once after the SQL is chosen.
            Db.AddParameter("@ID", id);
            DataRow row = Db.ExecuteFirstRowSQL(sql);
            // The result is null when the ID does not exist, while a NULL name converts to an
            // empty string.
            return row == null ? null : Convert.ToString(row[0]);
        }

        /// <summary>
        /// 库位是否属于仓库
        /// </summary>
        public bool WhsPtInWhs(int whsPtID, int whsID)
        {
            Db.AddParameter("@WhsPtID", whsPtID);
            Db.AddParameter("@WhsID", whsID);
            return Db.ExecuteFirstRowSQL("SELECT 1 FROM BD_Whs_Position WHERE WhsPtID = @WhsPtID AND WhsID = @WhsID") != null;
        }

        /// <summary>
        /// 商品的属性组里是否有这对属性
        /// </summary>
        public bool GoodsHasPpt(int goodsID, int ppt1ID, int ppt2ID)
        {
            // The match goes through the goods' PptGroupID, so goods with no matching group row
            // never match any pair.
            string sql = @"SELECT 1 FROM BD_Goods g INNER JOIN BD_Goods_PptGroup gp ON g.PptGroupID = gp.PptGroupID
                           WHERE g.GoodsID = @GoodsID AND gp.Ppt1ID = @Ppt1ID AND gp.Ppt2ID = @Ppt2ID";
            Db.AddParameter("@GoodsID", goodsID);
            Db.AddParameter("@Ppt1ID", ppt1ID);
            Db.AddParameter("@Ppt2ID", ppt2ID);
            return Db.ExecuteFirstRowSQL(sql) != null;
        }

        /// <summary>
        /// 同类型的其他单据是否已用这个单据编号（单据表取自 PD_BillType.BillTable）
        /// </summary>
        public bool BillCodeExists(int billType, string billCode, long billNo)
        {
            // The dynamic SQL reads the bill's table name from PD_BillType.BillTable and counts
            // rows with the same BillCode there, excluding this BillNo so a saved bill does not
            // clash with itself. @BillCode and @BillNo are bound through sp_executesql rather than
            // pasted into the text.
            string sql = @"declare @sql nvarchar(1000)=''
                    Select @sql += 'select count(1) as count from '+BillTable +' where BillCode = @BillCode and BillNo <> @BillNo ' from PD_BillType where BillTypeID=@BillType
                    EXEC sp_executesql @sql,N'@BillCode nvarchar(100),@BillNo bigint',@BillCode,@BillNo ";
            Db.AddParameter("@BillType", billType);
            Db.AddParameter("@BillCode", billCode);
            Db.AddParameter("@BillNo", billNo);
            DataRow row = Db.ExecuteFirstRowSQL(sql);
            // Any count above 0 means the code is taken. If no row comes back, the result is
            // false.
            return row != null && Convert.ToInt32(row["count"]) > 0;
        }

        #endregion

        #region 审核、过账、会员卡

        /// <summary>
        /// 单据类型在用的审核设置的条件（ItemsID、Value）
        /// </summary>
        public IHashObjectList GetAuditSetItems(int billType)
        {
            // Only audit sets with IfUse = 1 are read. A set gives one row per step reason across
            // all its detail steps, so one set can yield many rows.
            string sql = @"SELECT s.ID AS AuditSetID, r.ItemsID, r.Value FROM dbo.SS_AuditSet s INNER JOIN dbo.SS_AuditSetDetail sd ON s.ID = sd.SetID
                           INNER JOIN SS_AuditStepReason r ON sd.ID = r.SetDID WHERE s.IfUse = 1 AND s.BillTypeID = @BillType";
            Db.AddParameter("@BillType", billType);
            return Db.Select(sql);
        }

        /// <summary>
        /// 过账（或重新过账）一张已保存的单据；返回 0 为成功，否则为过程给出的错误码，msg 为说明
        /// </summary>
        public int PostingBill(int billType, long billNo, int operatorID, bool again, out string msg)
        {
            // The again flag picks the re-posting procedure. Both procedures receive the same
            // three parameters.
            return BillProcedure(again ? "UP_PD_AgainPostingBill" : "UP_PD_PostingBill", billType, billNo, operatorID, out msg);
        }

        /// <summary>
        /// 对一张单据执行过程（@BillTypeID, @BillNo, @OperatorID）：返回过程的返回值，msg 为 @ErrMsg
        /// </summary>
        private int BillProcedure(string procedureName, int billType, long billNo, int operatorID, out string msg)
        {
            Db.AddParameter("@BillTypeID", billType);
            Db.AddParameter("@BillNo", billNo);
            Db.AddParameter("@OperatorID", operatorID);
            return ExecuteWithErrMsg(procedureName, out msg);
        }

        /// <summary>
        /// 执行带输出参数 @ErrMsg 的过程：返回过程的返回值，msg 为 @ErrMsg
        /// </summary>
        protected int ExecuteWithErrMsg(string procedureName, out string msg)
        {
            // @ErrMsg is queued as an output parameter with an empty start value, together with
            // the parameters the caller already added.
            Db.AddOutputParameter("@ErrMsg", string.Empty);
            IHashObject outputs;
            int errCode = Db.ExecuteOutputParameterProcedureAndReturnValue(procedureName, out outputs);
            // msg is null when no outputs come back. Otherwise it is the @ErrMsg value the
            // procedure set.
            msg = outputs == null ? null : Convert.ToString(outputs["@ErrMsg"]);
            return errCode;
        }

        /// <summary>
        /// 会员卡信息（EndDate、Status ...）；卡不存在时为 null
        /// </summary>
        public IHashObject GetVipInfo(int vipCardID)
        {
            Db.AddParameter("@VipCardID", vipCardID);
            // The result is null when no card has this ID.
            return Db.SelectFirstRow("SELECT VipCardID, VipCardNO, VipCardTypeID, EndDate, [Status], CentBalance, TotalMoney FROM VS_VipCard WHERE VipCardID = @VipCardID");
        }

        /// <summary>
        /// 过账后变动会员卡的积分余额和消费金额
        /// </summary>
        public void ChangeVipCard(int vipCardID, decimal cent, decimal total)
        {
            Db.AddParameter("@VipCardID", vipCardID);
            Db.AddParameter("@Cent", cent);
            Db.AddParameter("@Total", total);
            // ISNULL treats a NULL balance as 0. For example, a NULL CentBalance plus a cent of 10
            // becomes 10. Negative values subtract, which is how a reversal would lower the
            // totals.
            Db.ExecuteNonQuerySQL("UPDATE VS_VipCard SET CentBalance = ISNULL(CentBalance, 0) + @Cent, TotalMoney = ISNULL(TotalMoney, 0) + @Total WHERE VipCardID = @VipCardID");
        }

        #endregion

        #region 各单据 DAL 共用的保存

        /// <summary>
        /// 保存单据的多账户收付款（PD_MulAccounts）：先删后插
        /// </summary>
        protected void SaveMulAccounts(int billType, long billNo, List<BillAccount> accounts)
        {
            Db.AddParameter("@BillTypeID", billType);
            Db.AddParameter("@BillNo", billNo);
            // All existing account lines are deleted first, so saving again replaces the lines
            // instead of duplicating them. An empty list leaves the bill with no lines.
            Db.ExecuteNonQuerySQL("DELETE FROM PD_MulAccounts WHERE BillTypeID = @BillTypeID AND BillNo = @BillNo");
            foreach (BillAccount account in accounts)
            {
                // Every parameter is queued again for each insert, because each statement takes
                // its own parameter set.
                Db.AddParameter("@BillTypeID", billType);
                Db.AddParameter("@BillNo", billNo);
                Db.AddParameter("@FinanceID", account.FinanceID);
                Db.AddParameter("@Total", account.Total);
                Db.ExecuteNonQuerySQL("INSERT INTO PD_MulAccounts (BillTypeID, BillNo, FinanceID, Total) VALUES (@BillTypeID, @BillNo, @FinanceID, @Total)");
            }
        }

        /// <summary>
        /// 以存储过程保存一个明细行上的序列号（明细已取得 DID）
        /// </summary>
        protected void SaveSerials(string procedureName, int billType, long billNo, long did, int goodsID, int whsID, List<BillSerial> serials)
        {
            // The procedure runs once per serial, each time with the line's DID. An empty list
            // makes no call.
            foreach (BillSerial serial in serials)
            {
                Db.AddParameter("@BillTypeID", billType);
                Db.AddParameter("@BillNo", billNo);
                Db.AddParameter("@BillDID", did);
                Db.AddParameter("@GoodsID", goodsID);
                Db.AddParameter("@WhsID", whsID);
                Db.AddParameter("@Serial", serial.Serial);
                Db.AddParameter("@Remark", serial.Remark);
                Db.ExecuteProcedure(procedureName);
            }
        }

        /// <summary>
        /// 保存单据的会员积分记录（PD_VipCardBillScore）：先删后插，每个积分明细一行
        /// </summary>
        protected void SaveBillScore(BillScore score, int billType, long billNo, DateTime billDate)
        {
            Db.AddParameter("@BillTypeID", billType);
            Db.AddParameter("@BillNo", billNo);
            // The old score rows are deleted first, so a re-saved bill keeps only the current
            // score details.
            Db.ExecuteNonQuerySQL("DELETE FROM PD_VipCardBillScore WHERE BillTypeID = @BillTypeID AND BillNo = @BillNo");
            foreach (VipCardScoreDetail detail in score.listScoreDetail)
            {
                Db.AddParameter("@BillTypeID", billType);
                Db.AddParameter("@BillNo", billNo);
                Db.AddParameter("@GoodsID", detail.GoodsID);
                Db.AddParameter("@Type", (int)detail.RecordType);
                // RecordType is stored as its integer value.
                Db.AddParameter("@Cent", detail.Cent);
                Db.AddParameter("@BillDate", billDate);
                // A null remark is stored as an empty string.
                Db.AddParameter("@ScoreRemark", detail.ScoreRemark ?? string.Empty);
                Db.ExecuteNonQuerySQL(@"INSERT INTO PD_VipCardBillScore (BillTypeID, BillNo, GoodsID, Type, Cent, BillDate, ScoreRemark)
                                        VALUES (@BillTypeID, @BillNo, @GoodsID, @Type, @Cent, @BillDate, @ScoreRemark)");
            }
        }

        /// <summary>
        /// 以存储过程保存单据表头：模型的字段作参数，过程返回单据的 BillNo（新单据时写回模型）
        /// </summary>
        protected void SaveBillIndex<Tdetail>(string procedureName, BillModel<Tdetail> bill) where Tdetail : BillDetail
        {
            // BillNo is written back only when the procedure returns a non-null first cell.
            // Otherwise the model keeps the BillNo it already had.
            DataTable table = Db.ExecuteProcedure(procedureName, BaseInfoSql.ToParams(bill));
            if (table.Rows.Count > 0 && !(table.Rows[0][0] is DBNull))
            {
                bill.BillNo = Convert.ToInt64(table.Rows[0][0]);
            }
        }

        /// <summary>
        /// 以存储过程逐行保存单据明细：明细的字段和 BillNo、BillTypeID、RowNo 作参数，过程返回明细的 DID
        /// </summary>
        protected void SaveBillDetails<Tdetail>(string procedureName, BillModel<Tdetail> bill) where Tdetail : BillDetail
        {
            // This must run after SaveBillIndex so that bill.BillNo is set. RowNo is the 1-based
            // position in Details, so the third line saves with RowNo 3.
            for (int i = 0; i < bill.Details.Count; i++)
            {
                Tdetail detail = bill.Details[i];
                IHashObject values = BaseInfoSql.ToParams(detail);
                // These keys overwrite any same-named fields taken from the detail.
                values["BillNo"] = bill.BillNo;
                values["BillTypeID"] = bill.BillType;
                values["RowNo"] = i + 1;
                DataTable table = Db.ExecuteProcedure(procedureName, values);
                if (table.Rows.Count > 0 && !(table.Rows[0][0] is DBNull))
                {
                    // The DID stored here is what SaveSerials later uses to attach serial numbers
                    // to this line.
                    detail.DID = Convert.ToInt64(table.Rows[0][0]);
                }
            }
        }

        #endregion
    }
}
