/*
 * Loads the header of one bill for the phone client's edit or create screen. The request JSON
 * gives the database name, the bill number, a bill type and a business mode. The bill type picks
 * the header table, and the mode picks which query is built. For purchase and sale bills, a first
 * query gathers the bill's settlement accounts into comma-joined lists, which are then written as
 * literals into the header query. Every branch returns the same column names, so the caller reads
 * one row shape whatever the bill type, and the resulting table is wrapped with status "1" in the
 * phone response.
 */
using System;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using SoltaVel.DBManager;

namespace SoltaVel.CodeClass.PhoneClass.MethodClass
{
    public partial class D9PhoneReportClass : PhoneBaseClass
    {
        /// <summary>
        /// 查询单据详情信息-new0623（单据编辑或新建） 
        /// </summary>
        public HttpResponseMessage GetBillReportOfBillHead(object jsonData)
        {
            // At most one branch below appends to this builder, and the result runs at the end. If
            // IsBusiness or BillType matches no branch, it stays empty.
            StringBuilder sbSql = new StringBuilder();
            // The string form of jsonData is trimmed and deserialized. Pare then carries the
            // trimmed bill number as @BillNumberID to both queries, so a missing BillNumberID
            // makes its Trim throw before any query runs.
            GetBillReportOfBillHeadRootObject hmRoot = JsonConvert.DeserializeObject<GetBillReportOfBillHeadRootObject>(jsonData.ToString().Trim());
            // 传入数据
            object Pare = new
            {
                BillNumberID = hmRoot.BillNumberID.Trim()
            };

            // MoveBill is kept when BillType matches none of the names below. In the order branch
            // it is replaced only for SaleOrder or BuyOrder.
            string billTable = "MoveBill";

            // The Buy and BuyBack tests sit outside the else-if chain that starts at Sale. Because
            // all compared values are distinct literals, at most one assignment runs.
            if (hmRoot.BillType == "Buy")
            {
                billTable = "PD_PchBill";
            }
            if (hmRoot.BillType == "BuyBack")
            {
                billTable = "PD_PchRetBill";
            }
            if (hmRoot.BillType == "Sale")
            {
                billTable = "PD_SellBill";
            }
            else if (hmRoot.BillType == "SaleBack")
            {
                billTable = "PD_SellRetBill";
            }
            else if (hmRoot.BillType == "OtherOutBill")
            {
                billTable = "PD_InOutWhsBill";
            }
            else if (hmRoot.BillType == "SameMove")
            {
                billTable = "PD_AllotBill";
            }
            else if (hmRoot.BillType == "PayBill" || hmRoot.BillType == "CollectionBill")
            {
                billTable = "MF_PayRecBill";
            }
            else if (hmRoot.BillType == "CashBill" || hmRoot.BillType == "MoneyBill")
            {
                billTable = "MF_FeeRecBill";
            }
            //绑定各种信息 
            if (hmRoot.IsBusiness == "Woolaudit" || hmRoot.IsBusiness == "Wooldraft" || hmRoot.IsBusiness == "Woolprocess")
            {
                // These three accumulators stay empty when the bill is not a goods bill or has no
                // account rows, and they then show as empty string columns.
                string MaxPayATypeID = string.Empty;
                string MaxPayATypeName = string.Empty;
                string MaxPayTotal = string.Empty;
                if (hmRoot.BillType == "Buy" || hmRoot.BillType == "BuyBack" || hmRoot.BillType == "Sale" || hmRoot.BillType == "SaleBack")  //实收实付 采购、采购退货、销售、销售退货
                {
                    // The numeric bill-type code used by PD_MulAccounts is formatted into the SQL
                    // text rather than bound. It can only take the four fixed values set here.
                    string tmpType = string.Empty;
                    if (hmRoot.BillType == "Buy") { tmpType = "101"; }
                    if (hmRoot.BillType == "BuyBack") { tmpType = "102"; }
                    if (hmRoot.BillType == "Sale") { tmpType = "201"; }
                    else if (hmRoot.BillType == "SaleBack") { tmpType = "202"; }
                    string sqlMul = string.Format(@" SELECT ms.FinanceID,f.FinanceName,ms.Total FROM PD_MulAccounts ms ,dbo.BD_Finance f 
                                                  WHERE ms.FinanceID=f.FinanceID and BillTypeID = {0} and BillNo = @BillNumberID ", tmpType);
                    // The same Pare object is reused here, so BillNo is matched against the
                    // trimmed bill number.
                    DataTable dtMul = SQLDBManger.getDbDapperHelper(hmRoot.DbName).QueryToDataTable(sqlMul, Pare, null, 60, null);

                    if (dtMul.Rows.Count > 0)
                    {
                        // Each row appends its id, name and total with a trailing comma. For
                        // example, rows (FinanceID 3, Total 100) and (FinanceID 5, Total 20) build
                        // "3,5," and "100,20,", which the TrimEnd calls turn into "3,5" and
                        // "100,20". All three lists stay position-aligned because each step reads
                        // the same row.
                        for (int j = 0; j < dtMul.Rows.Count; j++)
                        {
                            MaxPayATypeID += dtMul.Rows[j]["FinanceID"].ToString() + ",";
                            MaxPayATypeName += dtMul.Rows[j]["FinanceName"].ToString() + ",";
                            MaxPayTotal += dtMul.Rows[j]["Total"].ToString() + ",";
                        }
                        MaxPayATypeID = MaxPayATypeID.TrimEnd(',');
                        MaxPayATypeName = MaxPayATypeName.TrimEnd(',');
                        MaxPayTotal = MaxPayTotal.TrimEnd(',');
                    }
                }
                // Woolaudit and Wooldraft both read rows with IsDraft='1'. Only Woolprocess reads
                // IsDraft='0', so a bill stored with the other flag returns no row.
                string sqlWhere = " AND a.IsDraft='1' ";   //是否草稿
                if (hmRoot.IsBusiness == "Woolprocess")
                {
                    sqlWhere = " AND a.IsDraft='0' ";   //是否草稿
                }
                //货品类
                if (hmRoot.BillType == "Buy" || hmRoot.BillType == "BuyBack" || hmRoot.BillType == "Sale" || hmRoot.BillType == "SaleBack")

                {
                    // The account lists go into the quoted literals {3} to {5} with single quotes
                    // doubled, so a finance name containing an apostrophe does not end the literal
                    // early. {0} can only be one of the four names checked above. Converting the
                    // dates to varchar(10) keeps just the yyyy-mm-dd part. OrderOver is 1 only
                    // when Stt is 2.
                    sbSql.AppendFormat(@"select a.BillNo BillID,'{0}' AS BillType,ISNULL(a.BillCode,'') AS BillCode, CONVERT(varchar(10),a.BillDate,121) AS BillDate,convert(varchar(10),DlvDate,120)  ToDate,
                                            a.BTypeID as BTypeID_, isnull(c.BTypeName,'') AS BTypeName,a.WhsID AS KTypeID_,isnull(s2.WhsName,'') AS KTypeName, '' KTypeID2_,''  KTypeName2,
                                            a.DeptID as DTypeID_,e.DeptName AS DTypeName, a.ElyID ETypeID_, isnull(f.ElyName,'') AS ETypeName, a.Creator AS CheckID,E2.ElyName AS CheckName, 
                                            '{3}' AS PayATypeID_, '{4}'  AS PayMoneyAccount,'{5}' AS ReTotal,a.BillQty as SumQty,a.total as SumTotal ,
                                            a.Privilege AS FreeTotal,a.total as BillTotal,0 AS PassTotal, CASE WHEN a.Stt=2 THEN 1 ELSE 0 end AS OrderOver,
                                            a.Summary AS Comment,ISNULL(a.Description,'') AS Explain
                                             from {1} a   
                                             left join BD_Whs S2 on a.WhsID=S2.WhsID 
                                             LEFT JOIN BD_Employee E2 ON E2.ElyID=A.Creator  
                                             left join BD_Dept e on a.DeptID=e.DeptID 
                                             left join BD_Btype c on a.BtypeID=c.BtypeID 
                                             left join BD_Employee f on f.ElyID=a.ElyID  
                                             where a.BillNo in(@BillNumberID) {2}  
                                            ", hmRoot.BillType, billTable, sqlWhere, MaxPayATypeID.Replace("'", "''"), MaxPayATypeName.Replace("'", "''"), MaxPayTotal.Replace("'", "''"));

                }
                else if (hmRoot.BillType == "OtherOutBill") //其他出库 
                {
                    // Other-out bills carry no settlement accounts or discount here. Those columns
                    // are returned blank or as '0', and OrderOver is blank.
                    sbSql.AppendFormat(@" select a.BillNo BillID,'OtherOutBill' AS BillType,ISNULL(a.BillCode,'') AS BillCode, CONVERT(varchar(10),a.BillDate,121) AS BillDate,''  ToDate,
                                        a.BTypeID as BTypeID_, isnull(c.BTypeName,'') AS BTypeName,a.WhsID AS KTypeID_,isnull(s2.WhsName,'') AS KTypeName, '' KTypeID2_,''  KTypeName2,
                                        a.DeptID as DTypeID_,e.DeptName AS DTypeName, a.ElyID ETypeID_, isnull(f.ElyName,'') AS ETypeName, a.Creator AS CheckID,E2.ElyName AS CheckName, 
                                        '' AS PayATypeID_, ''  AS PayMoneyAccount,'' AS ReTotal,a.BillQty as SumQty,a.total as SumTotal ,
                                        '0' AS FreeTotal,a.total as BillTotal,0 AS PassTotal, '' AS OrderOver,
                                        a.Summary AS Comment,ISNULL(a.Description,'') AS  Explain
                                         from PD_InOutWhsBill a 
                                         left join BD_Whs S2 on a.WhsID=S2.WhsID 
                                         LEFT JOIN BD_Employee E2 ON E2.ElyID=A.Creator  
                                         left join BD_Dept e on a.DeptID=e.DeptID 
                                         left join BD_Btype c on a.BtypeID=c.BtypeID 
                                         left join BD_Employee f on f.ElyID=a.ElyID  
                                         where  a.BillNo in(@BillNumberID) {0} ", sqlWhere);
                }
                else if (hmRoot.BillType == "SameMove") //同价调仓
                {
                    // For a transfer, KTypeID_ and KTypeName come from InWhsID through the S1
                    // join, while KTypeID2_ and KTypeName2 come from OutWhsID through S2. There is
                    // no business partner join, so BTypeID_ and BTypeName are blank.
                    sbSql.AppendFormat(@" select a.BillNo BillID,'SameMove' AS BillType,ISNULL(a.BillCode,'') AS BillCode, CONVERT(varchar(10),a.BillDate,121) AS BillDate,''  ToDate,
                                    '' as BTypeID_, '' AS BTypeName,a.OutWhsID AS KTypeID2_,isnull(s2.WhsName,'') AS KTypeName2, a.InWhsID as KTypeID_,isnull(s1.WhsName,'')  KTypeName,
                                    a.DeptID as DTypeID_,e.DeptName AS DTypeName, a.ElyID ETypeID_, isnull(f.ElyName,'') AS ETypeName, a.Creator AS CheckID,E2.ElyName AS CheckName, 
                                    '' AS PayATypeID_, ''  AS PayMoneyAccount,'' AS ReTotal,a.BillQty as SumQty,a.total as SumTotal ,
                                    '0' AS FreeTotal,a.total as BillTotal,0 AS PassTotal, '' AS OrderOver,
                                    a.Summary AS Comment,ISNULL(a.Description,'') AS  Explain
                                    from PD_AllotBill a 
                                     left join BD_Whs S1 on a.InWhsID=S1.WhsID 
                                     left join BD_Whs S2 on a.OutWhsID=S2.WhsID 
                                     LEFT JOIN BD_Employee E2 ON E2.ElyID=A.Creator  
                                     left join BD_Dept e on a.DeptID=e.DeptID 
                                     left join BD_Employee f on f.ElyID=a.ElyID  
                                     where  a.BillNo in(@BillNumberID) {0}  
                                    ", sqlWhere);
                }
                else if (hmRoot.BillType == "PayBill" || hmRoot.BillType == "CollectionBill")
                {
                    // Payment and collection bills share MF_PayRecBill. {1} echoes whichever of
                    // the two was requested, Privilege fills FreeTotal, and SumQty and the
                    // warehouse columns are blank.
                    sbSql.AppendFormat(@" select a.BillNo BillID,'{1}' AS BillType,ISNULL(a.BillCode,'') AS BillCode, CONVERT(varchar(10),a.BillDate,121) AS BillDate,''  ToDate,
                                        a.BTypeID as BTypeID_, isnull(c.BTypeName,'') AS BTypeName,'' AS KTypeID_,'' AS KTypeName, '' KTypeID2_,''  KTypeName2,
                                        a.DeptID as DTypeID_,e.DeptName AS DTypeName, a.ElyID ETypeID_, isnull(f.ElyName,'') AS ETypeName, a.Creator AS CheckID,E2.ElyName AS CheckName, 
                                        '' AS PayATypeID_, ''  AS PayMoneyAccount,'' AS ReTotal,'' as SumQty,a.total as SumTotal ,
                                        Privilege AS FreeTotal,a.total as BillTotal,0 AS PassTotal, '' AS OrderOver,
                                        a.Summary AS Comment,ISNULL(a.Description,'') AS  Explain
                                        from MF_PayRecBill a
                                     LEFT JOIN BD_Employee E2 ON E2.ElyID=A.Creator  
                                     left join BD_Dept e on a.DeptID=e.DeptID 
                                     left join BD_Btype c on a.BtypeID=c.BtypeID 
                                     left join BD_Employee f on f.ElyID=a.ElyID  
                                     where  a.BillNo in(@BillNumberID) {0} ", sqlWhere, hmRoot.BillType);
                }
                else if (hmRoot.BillType == "CashBill" || hmRoot.BillType == "MoneyBill")
                {
                    // Cash and money bills share MF_FeeRecBill. {1} echoes the requested type, and
                    // FreeTotal is fixed at '0' because no discount column is read.
                    sbSql.AppendFormat(@"select a.BillNo BillID,'{1}' AS BillType,ISNULL(a.BillCode,'') AS BillCode, CONVERT(varchar(10),a.BillDate,121) AS BillDate,''  ToDate,
                                        a.BTypeID as BTypeID_, isnull(c.BTypeName,'') AS BTypeName,'' AS KTypeID_,'' AS KTypeName, '' KTypeID2_,''  KTypeName2,
                                        a.DeptID as DTypeID_,e.DeptName AS DTypeName, a.ElyID ETypeID_, isnull(f.ElyName,'') AS ETypeName, a.Creator AS CheckID,E2.ElyName AS CheckName, 
                                        '' AS PayATypeID_, ''  AS PayMoneyAccount,'' AS ReTotal,'' as SumQty,a.total as SumTotal ,
                                        '0' AS FreeTotal,a.total as BillTotal,0 AS PassTotal, '' AS OrderOver,
                                        a.Summary AS Comment,ISNULL(a.Description,'') AS  Explain
                                        from MF_FeeRecBill a 
                                     LEFT JOIN BD_Employee E2 ON E2.ElyID=A.Creator  
                                     left join BD_Dept e on a.DeptID=e.DeptID 
                                     left join BD_Btype c on a.BtypeID=c.BtypeID 
                                     left join BD_Employee f on f.ElyID=a.ElyID  
                                     where  a.BillNo in(@BillNumberID) {0} ", sqlWhere, hmRoot.BillType);
                }
            }
            //订货
            else if (hmRoot.IsBusiness == "Woolorder")
            {
                // If BillType is neither order name, billTable keeps the value chosen by the first
                // mapping, and the detail table in the format call falls back to PD_PchOrdDetail.
                if (hmRoot.BillType == "SaleOrder")  //销售订单
                {
                    billTable = "PD_SellOrdBill";
                }
                else if (hmRoot.BillType == "BuyOrder")  //采购订单
                {
                    billTable = "PD_PchOrdBill";
                }
                // PassTotal is the sum of ComTotal over the order's detail lines, computed in a
                // derived table filtered by the same bill number. The left join plus ISNULL turns
                // it into 0 when the order has no detail lines. BillType is not restricted in this
                // branch, so its quotes are doubled before it is placed in the literal.
                sbSql.AppendFormat(@"select a.BillNo BillID,'{1}' AS BillType,ISNULL(a.BillCode,'') AS BillCode, CONVERT(varchar(10),a.BillDate,121) AS BillDate,convert(varchar(10),DlvDate,120)  ToDate,
                                        a.BTypeID as BTypeID_, isnull(c.BTypeName,'') AS BTypeName,a.WhsID AS KTypeID_,isnull(d.WhsName,'') AS KTypeName, '' KTypeID2_,''  KTypeName2,
                                        a.DeptID as DTypeID_,e.DeptName AS DTypeName, a.ElyID ETypeID_, isnull(b.ElyName,'') AS ETypeName, a.Creator AS CheckID,E2.ElyName AS CheckName, 
                                        '' AS PayATypeID_, ''  AS PayMoneyAccount,'' AS ReTotal,a.BillQty as SumQty,a.total as SumTotal ,
                                        '0' AS FreeTotal,a.total as BillTotal,ISNULL(Ob.PassTotal,0) AS PassTotal, CASE WHEN a.Stt=2 THEN 1 ELSE 0 end AS OrderOver,
                                        a.Summary AS Comment,ISNULL(a.Description,'') AS  Explain  
                                        from {0} a      
                                        LEFT JOIN BD_Employee E2 ON E2.ElyID=A.creator  
                                        left join BD_Dept e on a.DeptID=e.DeptID 
                                        left join BD_Employee b on a.ElyID=b.ElyID 
                                        left join BD_Btype c on a.BTypeID=c.BTypeID 
                                        left join BD_Whs d on a.WhsID=d.WhsID 
                                        left  join (
                                        SELECT BillNo,sum(ComTotal) PassTotal FROM {2}  WHERE 1=1 AND BillNo=@BillNumberID  GROUP BY BillNo
                                        ) Ob on Ob.BillNo=a.BillNo  
                                        where 1=1 AND a.BillNo=@BillNumberID"
              , billTable, (hmRoot.BillType ?? string.Empty).Replace("'", "''"), (billTable == "PD_SellOrdBill" ? "PD_SellOrdDetail" : "PD_PchOrdDetail"));
            }

            // The built SQL runs against the database named in the request, with Pare supplying
            // @BillNumberID. The DataTable is returned under code "1" even when no row matched the
            // bill number or draft flag.
            return PublicParmBackClass.PhoneBackResult("1", "", SQLDBManger.getDbDapperHelper(hmRoot.DbName).QueryToDataTable(sbSql.ToString(), Pare, null, 60, null));
        }



    }
}
