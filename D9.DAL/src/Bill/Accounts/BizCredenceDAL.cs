/*
 * Saves an accounting voucher bill, made of a header in MF_BizCredenceBill and lines in
 * MF_BizCredenceDetail, and posts it into running balances. SaveBillindex inserts the header and
 * sets bill.BillNo, or, for an existing bill, updates the header and deletes its old lines.
 * SaveDetails then inserts the lines under that BillNo and writes each new DID back.
 * PostingInsertList copies the header and lines into PD_ListTable, and DealFundsTotal and
 * DealArapBrbpTotal read those rows to add to BD_Funds and BD_ARAP, so they must run after it. The
 * two Deal methods use the bill given to the two-argument constructor.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using D9.Model.Bill.Accounts;
using Galbenia.Task;
using System.Data.SqlClient;
using D9.Model.Bill;
using Galbenia;
using Galbenia.Web.Script;
using Galbenia.Web;
using D9.DAL;

namespace D9.DAL.Bill.Accounts
{
    /// <summary>
    ///DescriptionofBizCredenceDAL
    /// </summary>
    public class BizCredenceDAL : DALParent
    {
        #region 属性
        /// <summary>
        /// Account IDs filled by DealArapBrbpTotal from the BD_Finance codes it looks up; a code
        /// with no row leaves its field at its earlier value, which is 0 on a new instance.
        /// </summary>
        int AR_ID = 0;//应收科目 Accounts Receivable_ID
        int AP_ID = 0;//应付科目
        int BR_ID = 0;//预收科目  BR=Bill receivable_ID
        int BP_ID = 0;//预付科目

        /// <summary>
        /// Set only by the two-argument constructor; DealFundsTotal and DealArapBrbpTotal read
        /// BillNo and BillType from it.
        /// </summary>
        BizCredenceModel bill;

        #endregion

        #region 构造函数
        public BizCredenceDAL()
        {

        }

        public BizCredenceDAL(Task Db, BizCredenceModel bill)
        {
            // Uses the caller's Task, so every statement this object runs through Db goes through
            // it.
            this.Db = Db;
            this.bill = bill;
        }
        #endregion

        #region 保存方法

        /// <summary>
        /// 保存单据索引表
        /// </summary>
        /// <param name="bill"></param>
        internal void SaveBillindex(BizCredenceModel bill)
        {
            Db.AddParameter("@BillTypeID", bill.BillType);
            Db.AddParameter("@BillCode", bill.BillCode);
            Db.AddParameter("@BillDate", bill.BillDate);
            Db.AddParameter("@DeptID", bill.DeptID);
            Db.AddParameter("@ElyID", bill.ElyID);
            Db.AddParameter("@Creator", bill.CreatorID);
            Db.AddParameter("@CreateTime", System.DateTime.Now);
            Db.AddParameter("@Summary", bill.Summary);
            Db.AddParameter("@Description", bill.Description);

            var InsertSql = "INSERT INTO dbo.MF_BizCredenceBill (BillTypeID, BillCode , BillDate,DeptID,ElyID ,Creator ,CreateTime ,Summary,Description)";
            InsertSql = string.Format("{0} Values(@BillTypeID, @BillCode , @BillDate , @DeptID, @ElyID ,@Creator ,@CreateTime ,@Summary ,@Description ) SELECT SCOPE_IDENTITY()", InsertSql);

            var UpdateSql = "UPDATE dbo.MF_BizCredenceBill SET BillCode=@BillCode , BillDate=@BillDate ,DeptID=@DeptID,ElyID=@ElyID,";
            UpdateSql = string.Format("{0} Summary=@Summary,Description=@Description WHERE BillNo=@BillNo ", UpdateSql);

            var DelSql = "DELETE FROM dbo.MF_BizCredenceDetail WHERE BillNo=@BillNo";

            //保存数据到数据库中
            if (bill.BillNo == 0)
            {
                // BillNo 0 marks a new bill, whose number becomes the SCOPE_IDENTITY() of the
                // insert; SaveDetails then uses that number.
                bill.BillNo = Db.ExecuteIntSQL(InsertSql);
            }
            else
            {
                // An existing bill keeps its number; its detail lines are deleted so that
                // SaveDetails can insert the full set again.
                Db.AddParameter("@BillNO", bill.BillNo);
                Db.ExecuteNonQuerySQL(UpdateSql);

                Db.AddParameter("@BillNO", bill.BillNo);
                Db.ExecuteNonQuerySQL(DelSql);
            }
        }

        /// <summary>
        /// 保存单据外种表
        /// </summary>
        /// <param name="bill"></param>
        internal void SaveDetails(BizCredenceModel bill)
        {
            var InsertSql = new StringBuilder();
            int i = 0;

            // Builds one multi-row INSERT; OUTPUT copies each new DID into #temptable, whose
            // identity column numbers the rows 1, 2, 3 as they arrive.
            InsertSql.Append(" CREATE TABLE #temptable(id INT IDENTITY(1,1),DID INT) INSERT INTO dbo.MF_BizCredenceDetail( BillNo ,FinanceID,BTypeID,ElyID,DeptID,JTotal ,DTotal ,Summary) OUTPUT INSERTED.DID INTO #temptable VALUES ");
            foreach (var d in bill.Details)
            {
                var Sql = "";
                // The last line gets no trailing comma, so two lines end as
                // "(…,@Summary0),(…,@Summary1)". Numbers are written straight into the SQL, while
                // each summary goes in as its own parameter @SummaryN. Details must hold at least
                // one line, or the VALUES list is empty.
                if (i == bill.Details.Count - 1)
                {
                    Sql = string.Format("({0},{1},{2},{3},{4},{5},{6},@Summary{7})", bill.BillNo, d.FinanceID, d.BTypeID, d.ElyID, d.DeptID, d.JTotal, d.DTotal, i);
                }
                else
                {
                    Sql = string.Format("({0},{1},{2},{3},{4},{5},{6},@Summary{7}),", bill.BillNo, d.FinanceID, d.BTypeID, d.ElyID, d.DeptID, d.JTotal, d.DTotal, i);
                }
                Db.AddParameter("@Summary" + i, d.Summary ?? "");
                InsertSql.Append(Sql);
                i++;
            }
            var SelectID = new StringBuilder();
            // The temp table ends with the batch that creates it, so it is read in the same batch
            // as the insert; it is dropped after it is read.
            SelectID.Append(" SELECT * FROM #temptable ORDER BY id  DROP TABLE #temptable");
            DataTable dt = Db.ExecuteSQL(InsertSql.ToString() + SelectID.ToString());
            for (int index = 0; index < bill.Details.Count; index++)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Matches temp-table row id index+1 to Details[index], so the first line gets
                    // the DID stored under id 1.
                    if (dr["id"].Equals(index + 1))
                    {
                        bill.Details[index].DID = Convert.ToInt32(dr["DID"]);
                        break;
                    }
                }

            }
        }

        /// <summary>
        /// 凭证列表插入
        /// </summary>
        /// <param name="BillNo"></param>
        public void PostingInsertList(Int64 BillNo)
        {
            // The LEFT JOIN yields one row per detail line, or a single row with NULL line columns
            // if the bill has none; [Order] is always 0.
            var PostingInsertListSql = @"INSERT INTO dbo.PD_ListTable( BillNo,BillTypeID,BillDate,FinanceID,BTypeID,ElyID,DeptID,JTotal,DTotal,[Order])
            SELECT a.BillNo,a.BillTypeID,a.BillDate,b.FinanceID,b.BTypeID,b.ElyID,b.DeptID,b.JTotal,b.DTotal,0 
            FROM MF_BizCredenceBill a LEFT JOIN MF_BizCredenceDetail b ON a.BillNo = b.BillNo WHERE a.BillNo = @BillNo ";
            Db.AddParameter("@BillNo", BillNo);
            Db.ExecuteNonQuerySQL(PostingInsertListSql);
        }

        /// <summary>
        /// 处理资金期末结余
        /// </summary>
        public void DealFundsTotal()
        {
            // For each account, sums JTotal-DTotal over this bill's posted rows and multiplies by
            // LoanStt; for example, J 100, D 30 and LoanStt -1 give -70. The MERGE adds that total
            // to QmBalances, and it creates a row for an account that has none only when the total
            // is non-zero.
            var DealFundsTotalSql = @"MERGE dbo.BD_Funds AS Target USING(SELECT f.FinanceID,Sum(JTotal-DTotal)*LoanStt AS Total FROM dbo.PD_ListTable l 
                        INNER JOIN dbo.BD_Finance f ON f.FinanceID=l.FinanceID where billno=@billNo and BillTypeID=@BillType  GROUP BY f.FinanceID,LoanStt) AS source
                        ON Target.FinanceID=source.FinanceID WHEN MATCHED THEN UPDATE SET Target.QmBalances+=SOURCE.total
                        WHEN NOT MATCHED BY TARGET AND SOURCE.total<>0 THEN INSERT(FinanceID,QmBalances)VALUES(SOURCE.FinanceID,SOURCE.total);";
            Db.AddParameter("@BillNo", bill.BillNo);
            Db.AddParameter("@BillType", bill.BillType);
            Db.ExecuteNonQuerySQL(DealFundsTotalSql);
        }

        /// <summary>
        ///处理应收应付、预收预付的期末金额
        /// </summary>
        public void DealArapBrbpTotal()
        {
            #region 动态列查询获取科目id
            // Looks up the IDs of four account codes and stores each one in its field; these IDs
            // become the PIVOT columns below.
            var capitalCodeSql = "SELECT FinanceNO,FinanceID FROM dbo.BD_Finance WHERE FinanceNO IN('1131','2121','2131','1151')";
            DataTable capitalCodeDt = Db.ExecuteSQL(capitalCodeSql);
            foreach (DataRow dr in capitalCodeDt.Rows)
            {
                switch (dr[0].ToString())
                {
                    case "1131":
                        AR_ID = Convert.ToInt32(dr[1]);
                        break;
                    case "2121":
                        AP_ID = Convert.ToInt32(dr[1]);
                        break;
                    case "2131":
                        BR_ID = Convert.ToInt32(dr[1]);
                        break;
                    case "1151":
                        BP_ID = Convert.ToInt32(dr[1]);
                        break;
                }
            }
            #endregion

            // Lines on the AR and BP accounts count JTotal-DTotal, and lines on AP and BR count
            // DTotal-JTotal. PIVOT then gives one row per BTypeID with the four sums; for example,
            // an AR line with J 200 and an AP line with D 50 give AR 200 and AP 50. Rows where all
            // four sums are 0 are skipped, and the rest are added to that BTypeID's Qm columns or
            // inserted as a new row.
            var DealArapBrbpTotalSql = @";WITH PostData AS(SELECT BTypeID,Isnull([{0}],0) AS AR,Isnull([{1}],0) AS AP,Isnull([{2}],0) AS BR,Isnull([{3}],0) AS BP 
                            FROM (SELECT BTypeID,f.FinanceID,case when f.FinanceID IN({0},{3}) then (JTotal-DTotal) ELSE (DTotal-JTotal) END AS Total FROM dbo.PD_ListTable l 
                            INNER JOIN dbo.BD_Finance f ON f.FinanceID=l.FinanceID WHERE BillNo=@BillNo AND BillTypeID=@BillType )a PIVOT(SUM(Total) For FinanceID IN([{0}],[{1}],[{2}],[{3}]))AS  t)
                            MERGE dbo.BD_ARAP AS Target USING(select BTypeID,Ar,Ap,BR,Bp from PostData Where AR<>0 OR BR<>0 OR AP<>0 OR BP<>0 ) AS source ON Target.BTypeID=source.BTypeID
                            WHEN MATCHED THEN UPDATE SET Target.QmAR+=SOURCE.Ar,TARGET.QmAp+=SOURCE.ap,Target.QmBR+=SOURCE.BR,TARGET.QmBp+=SOURCE.Bp
                            WHEN NOT MATCHED BY TARGET THEN INSERT(BTypeID,QmAR,QmAp,QmBr,QmBp)VALUES(SOURCE.BTypeID,SOURCE.Ar,SOURCE.Ap,SOURCE.BR,SOURCE.Bp);";
            Db.AddParameter("@BillNo", bill.BillNo);
            Db.AddParameter("@BillType", bill.BillType);
            // The account IDs are formatted into the SQL as bracketed column names and IN lists,
            // because PIVOT needs literal column values.
            Db.ExecuteNonQuerySQL(string.Format(DealArapBrbpTotalSql, AR_ID, AP_ID, BR_ID, BP_ID));
        }

        #endregion
    }
}
