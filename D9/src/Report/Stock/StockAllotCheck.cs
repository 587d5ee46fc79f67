/*
 * Stock-transfer inspection report page with a check-in action. DataSource pages the transfer
 * bills through UP_PD_QueryStockAllotCheckList. ChildDataSource pages the lines of the selected
 * bill and adds a summed total, and InitializeContext places it in Context. CheckIn is exposed as
 * a web method and confirms a bill. It checks the inspection setting and the operator's warehouse
 * rights, then switches the bill's InspectTag from 0 to 1 inside a transaction. It then runs
 * AllotIn, which posts received quantities to stock, serial numbers, detail stock, ledger rows,
 * fund balances and request lines, all on the same DbHelper and transaction.
 */
using System;
using System.Data;
using Galbenia.Task;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.SysSet;
using D9.BLL.Login;
using D9.Model;
using StructureMap;
using D9.Interface.Model;
using D9.Common;

namespace D9.Report.Stock
{
    public class StockAllotCheck : ReportParent
    {
        public override void InitializeContext()
        {
            // The client height, with 1000 as the fallback, has 135 subtracted and is then halved
            // before being handed to the page.
            Context["ClientHeight"] = (Context.GetClientHeight(1000) - 135) / 2;
            Context["Ppt1Caption"] = ConfigData.GeteValue<string>(ConfigKey.Ppt1Caption, "属性一");
            Context["Ppt2Caption"] = ConfigData.GeteValue<string>(ConfigKey.Ppt2Caption, "属性二");
            Context["PropertyM"] = ConfigData.GeteValue(ConfigKey.PropertyM);
            // The line grid source is built up front and stored in Context, so the page can load
            // the lines of a chosen bill.
            Context["ChildGridData"] = ChildDataSource(SessionManager.ConnectionString);
            Context["AllowQueryHisData"] = ConfigData.GeteValue<bool>(ConfigKey.AllowQueryHisData, false);
        }
        protected override void BindLimit()
        {
            base.BindLimit();
            // The check-in permission is added on top of the limits that the base class binds.
            Context["CheckInLimit"] = OperatorLimit.GetLimit(1431110);
        }
        protected override int GetMenuId()
        {
            return 2024;
        }
        public override IPagerDataSource DataSource(string conString)
        {

            return new GridSpPagerSource(pageParams, (re, task) =>
            {
                IResultData result = ObjectFactory.GetInstance<IResultData>();
                task.AddParameter("@PageNo", re.GetValue<int>("PageNo", 1));
                task.AddParameter("@PageSize", re.GetValue<int>("PageSize", 15));
                // Without explicit dates, the list covers the first day of the current month
                // through the current date, both as yyyy-MM-dd strings, matching GetSysPlan.
                task.AddParameter("@BillStartDate", re.GetValue<string>("BillStartDate", Utils.GetCruMonthFirstDate().ToString("yyyy-MM-dd")));
                task.AddParameter("@BillEndDate", re.GetValue<string>("BillEndDate", Utils.GetCruDate().ToString("yyyy-MM-dd")));
                task.AddParameter("@BillCode", re.GetValue<string>("BillCode", ""));
                task.AddParameter("@InWhsID", re.GetValue<string>("InWhsID", ""));
                task.AddParameter("@OutWhsID", re.GetValue<string>("OutWhsID", ""));
                task.AddParameter("@DeptID", re.GetValue<string>("DeptID", ""));
                task.AddParameter("@ElyID", re.GetValue<string>("ElyID", ""));
                task.AddParameter("@GoodsID", re.GetValue<string>("GoodsID", ""));
                task.AddParameter("@Model", re.GetValue<string>("Model", string.Empty));
                task.AddParameter("@ModelMatch", re.GetValue<int>("ModelMatch", 0));
                task.AddParameter("@AbbName", re.GetValue<string>("AbbName", string.Empty));
                task.AddParameter("@AbbNameMatch", re.GetValue<int>("AbbNameMatch", 0));
                task.AddParameter("@Brand", re.GetValue<string>("Brand", string.Empty));
                task.AddParameter("@BrandMatch", re.GetValue<int>("BrandMatch", 0));
                task.AddParameter("@Spec", re.GetValue<string>("Spec", string.Empty));
                task.AddParameter("@SpecMatch", re.GetValue<int>("SpecMatch", 0));
                task.AddParameter("@BarCode", re.GetValue<string>("BarCode", string.Empty));
                task.AddParameter("@BarCodeMatch", re.GetValue<int>("BarCodeMatch", 0));
                task.AddParameter("@Description", re.GetValue<string>("Description", ""));
                task.AddParameter("@Summary", re.GetValue<string>("Summary", ""));
                // InspectTag defaults to 9 when the request omits it, whereas the default plan
                // from GetSysPlan sets 0. The value is passed to the procedure without
                // interpretation here.
                task.AddParameter("@InspectTag", re.GetValue<int>("InspectTag", 9));
                task.AddParameter("@IsHistory", re.GetValue<int>("IsHistory", 0));
                task.AddParameter("@OperatorID", SessionManager.UserID);
                DataTable data = task.ExecuteProcedure("UP_PD_QueryStockAllotCheckList");
                result.Data = data;
                return result;
            });
        }

        public IPagerDataSource ChildDataSource(string conString)
        {
            return new GridSpPagerSource(pageParams, (re, task) =>
            {
                IResultData result = ObjectFactory.GetInstance<IResultData>();
                // When no bill is selected (BillNo is missing or 0), an empty table is returned
                // without calling the procedure.
                if (re.GetValue<int>("BillNo", 0) == 0)
                {
                    result.Data = new DataTable();
                    return result;
                }
                task.AddParameter("@PageNo", re.GetValue<int>("PageNo", 1));
                task.AddParameter("@PageSize", re.GetValue<int>("PageSize", 15));
                task.AddParameter("@BillNo", re.GetValue<int>("BillNo", 0));
                DataTable data = task.ExecuteProcedure("UP_PD_QueryStockAllotCheckDetailList");
                result.Data = data;
                return result;
            }, (re, task) =>
            {
                // The summary callback reads FHTotal from the first row of UP_PD_QuerySACDTLSum
                // and reports a zero total as null instead of 0. It expects the procedure to
                // return at least one row.
                HashObject result = new HashObject();
                task.AddParameter("@BillNo", re.GetValue<int>("BillNo", 0));
                DataTable data = task.ExecuteProcedure("UP_PD_QuerySACDTLSum");
                result.Add("FHTotal", Convert.ToDecimal(data.Rows[0]["FHTotal"]) == decimal.Zero ? null : data.Rows[0]["FHTotal"]);
                return result;
            });
        }

        public override void InitializeQuery(Task task)
        {
        }

        public override IHashObject GetSysPlan()
        {
            HashObject param = new HashObject();
            // The default plan covers the current month to date, InspectTag 0 and match mode 0 for
            // every text filter.
            param["BillStartDate"] = Utils.GetCruMonthFirstDate().ToString("yyyy-MM-dd");
            param["BillEndDate"] = Utils.GetCruDate().ToString("yyyy-MM-dd");
            param["InspectTag"] = 0;
            param["ModelMatch"] = 0;
            param["AbbNameMatch"] = 0;
            param["BrandMatch"] = 0;
            param["SpecMatch"] = 0;
            param["BarCodeMatch"] = 0;
            return param;
        }

        /// <summary>
        /// Return codes are 3 when the AllotInspect setting is 0, 5 when the operator may not use
        /// the receiving warehouse, and 2 when the bill was not switched to inspected. A thrown
        /// exception returns 4, after a rollback if the transaction had begun, and 1 means
        /// everything was committed.
        /// </summary>
        [WebMethod]
        public int CheckIn(IHashObject data)
        {
            if (ConfigData.GeteValue<int>(ConfigKey.AllotInspect, 0) == 0)
            {
                return 3;
            }
            using (DbHelper db = new DbHelper(SessionManager.ConnectionString))
            {
                try
                {
                    // The warehouse check runs before the transaction begins, so a refusal leaves
                    // nothing to roll back.
                    if (!CheckWhsLimit(db, Convert.ToInt32(data["InWhsID"])))
                    {
                        return 5;
                    }
                    db.BeginTransaction();
                    // The conditional update affects exactly one row only when the bill exists and
                    // is still uninspected. Calling CheckIn again on the same bill changes nothing
                    // and returns 2, so stock is not posted twice.
                    string sql = @"IF EXISTS(SELECT 1 FROM PD_AllotBill WITH(NOLOCK) WHERE BillNo = @BillNo AND InspectTag=0)
                                        Update PD_AllotBill SET InspectTag=1 WHERE BillNo = @BillNo";
                    db.AddParameter("@BillNo",data["BillNo"]);
                    if (db.ExecuteNonQuerySQL(sql) != 1)
                    {
                        // Nothing was changed, so the commit only closes the transaction.
                        db.CommitTransaction();
                        return 2;
                    }
                    AllotIn(db, data);
                    db.CommitTransaction();
                }
                catch
                {
                    if (db.HasBegunTransaction)
                        db.RollbackTransaction();
                    return 4;
                }

            }
            return 1;
        }

        /// <summary>
        /// If UF_BD_IsAllKtypeLimit returns anything other than 1, that value itself is compared
        /// with 2. Otherwise the count of UF_BD_KtypeLimit rows for the warehouse, plus one, is
        /// compared with 2. For example, a result of 1 with one matching row gives 1+1=2 and grants
        /// access, while no matching row gives 1, so CheckIn returns 5.
        /// </summary>
        private bool CheckWhsLimit(Galbenia.Web.Script.DbHelper db, int WhsID)
        {
            string sqlLimit = @"IF dbo.UF_BD_IsAllKtypeLimit(@UserID)<>1 BEGIN SELECT dbo.UF_BD_IsAllKtypeLimit(@UserID) RETURN END
                        ELSE SELECT COUNT(1)+1 FROM  dbo.UF_BD_KtypeLimit(@UserID)  WHERE WhsID=@WhsID";
            db.AddParameter("@UserID", SessionManager.UserID);
            db.AddParameter("@WhsID", WhsID);
            return db.ExecuteIntSQL(sqlLimit) == 2;
        }

        /// <summary>
        /// 盘点调拨入库
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        private void AllotIn(DbHelper db, IHashObject data)
        {
            // Each line of the bill is marked as fully received. The last step of AllotIn sums
            // these InspectQty values into the request lines.
            string sql = "UPDATE dbo.PD_AllotDetail SET InspectQty=BSQty WHERE BillNo=@BillNo";
            db.AddParameter("@BillNo", data["BillNo"]);
            db.ExecuteNonQuerySQL(sql);

            //更新库存
            NewD9Settings ds = D9DitSettingsSession.GetDitSessionValue();

            // Warehouse stock per goods and receiving warehouse: quantities and totals are added,
            // and the price is recomputed, rounded to PriceDit ({1}). For example, Qty 10 and
            // Total 100 receiving Qty 5 and Total 80 becomes Qty 15, Total 180, Price 12. A
            // combined quantity of 0 keeps the old price instead of dividing by zero, and a
            // missing row is inserted only for a non-zero quantity.
            sql = @"
                            ;WITH PostData AS(
                            SELECT InWhsID,GoodsID,SUM(BsQty) AS Qty,SUM(AllotTotal) AS Total  FROM dbo.PD_AllotDetail WHERE BillNo=@BillNo GROUP BY InWhsID,GoodsID)
                            MERGE PD_GoodsStock AS target USING(SELECT GoodsID,InWhsID,Qty,Total FROM PostData) AS source
                            ON target.GoodsID=source.GoodsID AND target.WhsID =source.InWhsID
                            WHEN MATCHED THEN UPDATE SET target.Qty = target.Qty + source.Qty,target.Total += source.Total,TARGET.Price=CASE WHEN TARGET.Qty + source.Qty=0 
                            THEN TARGET.Price ELSE ROUND(CAST(TARGET.Total+source.Total AS DECIMAL(20,8))/CAST(TARGET.Qty+source.Qty as DECIMAL(20,8)),{1}) END
                            WHEN NOT MATCHED BY TARGET and source.Qty<>0 THEN INSERT (GoodsID,WhsID,Qty,Total,Price) 
                            VALUES(source.GoodsID,source.InWhsID,source.Qty,source.Total,ROUND(CAST(source.Total AS DECIMAL(20,8))/CAST(source.Qty as DECIMAL(20,8)),{1}));";

            db.AddParameter("@BillNo", data["BillNo"]);
            db.ExecuteNonQuerySQL(string.Format(sql, ds.TotalDit, ds.PriceDit));

            string sqlInsert = "";
            //有序列号
            if (data["BillTypeID"].ToString() == "309")
            {
                // Bill type 309 prices each serial at its line's transfer total divided by the
                // line quantity, rounded to PriceDit. Other bill types copy the line's CostPrice.
                sqlInsert = @"UPDATE dbo.PD_AllotSerial SET AllotPrice=ROUND(D.AllotTotal/BSQty,{1})
                            FROM dbo.PD_AllotDetail D WHERE D.DID=PD_AllotSerial.BillDID AND BillNo=@BillNo
                            ";
            }
            else
            {
                sqlInsert = @"UPDATE dbo.PD_AllotSerial SET AllotPrice=CostPrice
                            FROM dbo.PD_AllotDetail D WHERE D.DID=PD_AllotSerial.BillDID AND D.BillNo=@BillNo
                            ";
            }

            // This update is appended to the same batch after AllotPrice is set. Each serial still
            // flagged 2 moves to the receiving warehouse and position, gets flag 1 and takes that
            // new price.
            sqlInsert += @"UPDATE dbo.PD_GoodsSerial SET WhsID=d.InWhsID,WhsPtID=InWhsPtID,Flag=1,CostPrice=s.AllotPrice
	                    FROM  dbo.PD_AllotDetail d
	                    INNER JOIN dbo.PD_AllotSerial s ON s.BillDID=d.DID
	                    WHERE d.BillNo=@BillNo AND s.Serial=PD_GoodsSerial.Serial AND PD_GoodsSerial.Flag=2";

            db.AddParameter("@BillNo", data["BillNo"]);
            db.ExecuteNonQuerySQL(string.Format(sqlInsert, ds.TotalDit, ds.PriceDit));

            //详细库存
            sql = @";WITH PostData AS(
                            SELECT InWhsID AS WhsID,D.GoodsID,InWhsPtID AS WhsPtID,Ppt1ID,Ppt2ID,BatchNumber,ProductDate,EndDate
                            ,SUM(BsQty) AS Qty,CASE CostMethod WHEN 1 THEN 0 ELSE ROUND(AllotTotal/BSQty,{0}) END CostPrice,SUM(DeputyUnitQty) AS DeputyUnitQty FROM dbo.PD_AllotDetail D
                             INNER JOIN BD_Goods G ON D.GoodsID=G.GoodsID WHERE BillNo=@BillNo 
                            GROUP BY InWhsID,InWhsPtID,D.GoodsID,Ppt1ID,Ppt2ID,BatchNumber,ProductDate,EndDate,EndDate,CASE CostMethod WHEN 1 THEN 0 ELSE ROUND(AllotTotal/BSQty,{0}) END) 
                            MERGE PD_GoodsStock_Detail AS target USING(SELECT GoodsID,WhsID,WhsPtID,Ppt1ID,Ppt2ID,BatchNumber,ProductDate,EndDate,Qty,CostPrice,DeputyUnitQty FROM PostData) AS source
                            ON target.GoodsID=source.GoodsID AND target.WhsPtID =source.WhsPtID AND target.Ppt1ID=source.Ppt1ID AND target.Ppt2ID=source.Ppt2ID
                            AND target.BatchNumber=source.BatchNumber AND target.ProductDate =source.ProductDate AND target.CostPrice=source.CostPrice
                            WHEN MATCHED AND target.Qty + source.Qty = 0 THEN DELETE
                            WHEN MATCHED THEN UPDATE SET target.Qty = target.Qty + source.Qty,target.DeputyUnitQty=ISNULL(target.DeputyUnitQty,0) + ISNULL(source.DeputyUnitQty,0)
                            WHEN NOT MATCHED BY TARGET  and source.Qty<>0 THEN INSERT (StockID,GoodsID,WhsPtID,Ppt1ID,Ppt2ID,Qty,BatchNumber,ProductDate,EndDate,CostPrice,DeputyUnitQty) VALUES(
                            (SELECT StockID FROM PD_GoodsStock WHERE GoodsID=source.GoodsID AND WhsID=source.WhsID),source.GoodsID,source.WhsPtID,source.Ppt1ID,source.Ppt2ID,source.Qty
                             ,source.BatchNumber,source.ProductDate,source.EndDate,source.CostPrice,source.DeputyUnitQty);";

            // Detail stock is keyed by goods, position, both properties, batch, production date
            // and cost price. Cost price is 0 for goods with CostMethod 1; otherwise it is the
            // line price rounded to PriceDit, which is formatted in as {0} here. Rows whose
            // quantity reaches 0 are deleted. New rows take their StockID from PD_GoodsStock, so
            // this merge must follow the warehouse-level merge.
            db.AddParameter("@BillNo", data["BillNo"]);
            db.ExecuteNonQuerySQL(string.Format(sql, ds.PriceDit));

            //调入账务
            int AtypeID = GetFinanceIDByCode(db, "1243");
            // The transfer total is booked to account 1243 in JTotal with Order 3, and the goods
            // cost to account 1202 in DTotal with Order 4.
            InsertListFromDetail(db, data, AtypeID, "JTotal,DTotal", "AllotTotal", 3);

            //成本账务
            AtypeID = GetFinanceIDByCode(db, "1202");
            InsertListFromDetail(db, data, AtypeID, "DTotal,JTotal", "GoodsCostTotal", 4);

            if (data["BillTypeID"].ToString() == "309")
            {
                //调拨差异
                AtypeID = GetFinanceIDByCode(db, "510205");
                // Only type 309 books the difference between transfer total and goods cost, in
                // DTotal under Order 5.
                InsertListFromDetail(db, data, AtypeID, "DTotal,JTotal", "AllotTotal-GoodsCostTotal", 5);
            }

            // For each account, the change is (JTotal - DTotal) summed over this bill's ledger
            // rows with Order 3 or higher, multiplied by the account's LoanStt. Existing fund rows
            // add it to QmBalances, and missing ones are inserted only when the change is
            // non-zero.
            sql = @"MERGE dbo.BD_Funds AS Target USING(SELECT f.FinanceID,Sum(JTotal-DTotal)*LoanStt AS Total FROM dbo.PD_ListTable l 
                        INNER JOIN dbo.BD_Finance f ON f.FinanceID=l.FinanceID where billno=@billNo and BillTypeID=@BillType AND [Order]>=3  GROUP BY f.FinanceID,LoanStt) AS source
                        ON Target.FinanceID=source.FinanceID WHEN MATCHED THEN UPDATE SET Target.QmBalances+=SOURCE.total
                        WHEN NOT MATCHED BY TARGET AND SOURCE.total<>0 THEN INSERT(FinanceID,QmBalances)VALUES(SOURCE.FinanceID,SOURCE.total);";
            db.AddParameter("@BillNo", data["BillNo"]);
            db.AddParameter("@BillType", data["BillTypeID"]);
            db.ExecuteNonQuerySQL(sql);

            //更新调拨申请实际入库数
            sql = @";WITH AllotQty AS (SELECT ReqDID,SUM(InspectQty) AS Qty FROM PD_AllotDetail WHERE BillNO=@BillNo  AND ReqDID>0 GROUP BY ReqDID)
                            UPDATE PD_AllotReqDetail SET InspectQty+=q.Qty  FROM AllotQty q WHERE q.ReqDID=PD_AllotReqDetail.DID";

            // The received quantities, grouped by request line, are added to the linked request
            // lines. Lines with ReqDID 0 or less have no request line and are skipped.
            db.AddParameter("@BillNo", data["BillNo"]);
            db.ExecuteNonQuerySQL(sql);
        }

        /// <summary>
        /// Resolves an account number to its FinanceID. AllotIn looks up 1243, 1202 and 510205 this
        /// way.
        /// </summary>
        private int GetFinanceIDByCode(DbHelper Db, string FinanceNo)
        {
            Db.AddParameter("@FinanceNO", FinanceNo);
            return Db.ExecuteIntSQL("SELECT FinanceID FROM dbo.BD_Finance WHERE FinanceNO=@FinanceNO");
        }

        /// <summary>
        /// Adds at most one ledger row for the bill, carrying the bill's date, employee,
        /// department, the account and the given Order.
        /// </summary>
        private void InsertListFromDetail(DbHelper Db, IHashObject data, int AtypeID,
                                string TotalName, string TotalValue, int Order)
        {
            Db.AddParameter("@BillNo", data["BillNo"]);
            Db.AddParameter("@BillType", data["BillTypeID"]);
            Db.AddParameter("@BillDate", data["BillDate"]);
            Db.AddParameter("@ATypeID", AtypeID);
            Db.AddParameter("@BTypeID", 0);
            Db.AddParameter("@ElyID", data["ElyID"]);
            Db.AddParameter("@DTypeID", data["DeptID"]);
            Db.AddParameter("@Order", Order);
            // {0} is the expression summed over the bill's lines and {1} names two columns; the
            // sum fills the first and 0 the second. For example, "DTotal,JTotal" with
            // "AllotTotal-GoodsCostTotal" writes the difference into DTotal. Nothing is inserted
            // when the sum is zero.
            string sqlInsert = @"IF EXISTS(SELECT 1 FROM PD_AllotDetail WHERE BillNo=@BillNo Having Sum({0})<>0)
                                INSERT INTO dbo.PD_ListTable( BillNo ,BillTypeID ,BillDate ,FinanceID ,BTypeID ,ElyID ,DeptID,{1},[Order])
	                            SELECT 	@BillNo,@BillType,@BillDate,@ATypeID,@BTypeID,@ElyID,@DTypeID,Sum({0}),0,@Order FROM PD_AllotDetail WHERE BillNo=@BillNo";

            Db.ExecuteNonQuerySQL(string.Format(sqlInsert, TotalValue, TotalName));
        }
    }
}
