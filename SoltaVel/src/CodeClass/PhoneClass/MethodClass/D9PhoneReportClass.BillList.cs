/*
 * Builds and runs one paged bill-list query for a mobile client request. The JSON body becomes a
 * fixed set of SQL parameters, and WHERE fragments are concatenated only for the filters that were
 * supplied. When IsBusiness is "Woolorder", the query unions sale orders and purchase orders, each
 * with per-bill totals and a completion flag from dbo.UF_PD_GetBillStt. Any other value unions ten
 * kinds of stock and finance bills with Red=0 under one column shape. Request values reach the SQL
 * only through the parameters built at the top; the C# code only chooses which clauses to append.
 * The finished text, parameters and a page start index go to the database helper, and the
 * resulting table is wrapped by PublicParmBackClass.PhoneBackResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web;
using SoltaVel.DBManager;
using D9Phone.DBManager.Helper;
using Newtonsoft.Json;
using System.Text;
using System.Data.SqlClient;


namespace SoltaVel.CodeClass.PhoneClass.MethodClass
{
    public partial class D9PhoneReportClass : PhoneBaseClass
    {

        /// <summary>
        /// Expects jsonData whose ToString() is a JSON object for
        /// GetBillReportOfBillListRootObject. IsBusiness picks the query shape, CountNub is the
        /// 1-based page number, and DbName selects the database for both the type-path lookups and
        /// the final query.
        /// </summary>
        public HttpResponseMessage GetBillReportOfBillList(object jsonData)
        {
            var jsonDatas = JsonConvert.DeserializeObject<GetBillReportOfBillListRootObject>(jsonData.ToString().Trim());
            // Values for the type-path existence checks run through QueryToDataTable further down;
            // the same object is reused for the goods and partner lookups in both branches.
            var pathLookupParams = new { PTypeID_ = jsonDatas.PTypeID_.Trim(), KTypeID_ = jsonDatas.KTypeID_.Trim(), BtypeID_ = jsonDatas.BTypeID_.Trim() };


            // Built once for both branches, and the SQL text decides which entries are referenced.
            // Every field here is trimmed, so a null field throws NullReferenceException before
            // any SQL is built. The *Like_ variants append % for a prefix match on type paths,
            // while BillCode and Comment are wrapped in % for a contains match: a BillCode of
            // "XS01" becomes "%XS01%".
            SqlParameter[] parameters = {
						
                        new SqlParameter("@ETypeID_",jsonDatas.ETypeID_.Trim()),
                        new SqlParameter("@DTypeID_", jsonDatas.DTypeID_.Trim()),
						
                        new SqlParameter("@PTypeID_",  jsonDatas.PTypeID_.Trim()),
                        new SqlParameter("@PTypeIDLike_", jsonDatas.PTypeID_.Trim()+"%"),
						
                        new SqlParameter("@BTypeID_", jsonDatas.BTypeID_.Trim()),
                        new SqlParameter("@BTypeIDLike_", jsonDatas.BTypeID_.Trim()+"%"),

                        new SqlParameter("@KTypeID_", jsonDatas.KTypeID_.Trim()),
					
                        new SqlParameter("@BillCode", "%"+ jsonDatas.BillCode.Trim()+"%"),
                        new SqlParameter("@Comment","%"+ jsonDatas.Comment.Trim()+"%"),
                        new SqlParameter("@BeginDate",  jsonDatas.BeginDate.Trim()),
                        new SqlParameter("@EndDate",  jsonDatas.EndDate.Trim()),

                        new SqlParameter("@JHBeginDate",  jsonDatas.JHBeginDate.Trim()),
                        new SqlParameter("@JHEndDate",  jsonDatas.JHEndDate.Trim()),
                        new SqlParameter("@BillType", jsonDatas.BillType.Trim()  )
            };
            // Holds the final query text. The order branch fills it with one AppendFormat; the
            // other branch appends ten UNION ALL members and then the outer select in sequence, so
            // the append order is the SQL order.
            StringBuilder strSql = new StringBuilder();

            // Collects bill-header conditions. In the order branch they use alias b, which inside
            // each order subquery is the order bill table, not BD_Btype; the other branch rebuilds
            // it with alias i.
            string strWhere = "";       //参数
            // Only filled by the non-order branch, where it holds the BillType condition applied
            // to the outer select after the union.
            string strWhere2 = "";      //商品参数
            // Order branch only: completion-status and bill-type conditions applied to the unioned
            // result BBB, whose IsOver and BillType columns exist only after the union.
            string strWhereZT = "";     //参数
            // Order branch: goods condition on detail rows p. In the other branch it only carries
            // the " and 1<>1 " that empties members without goods.
            string sqlwhere3 = string.Empty;    //商品类别的参数
            // Exact, case-sensitive comparison after trimming; any other value, including
            // "Woolprocess" and "Wooldraft", takes the bill-list branch.
            if (jsonDatas.IsBusiness.Trim() == "Woolorder")
            {
                // The date range is always applied. BETWEEN includes both endpoints, and the
                // bounds arrive as strings that SQL Server converts.
                strWhere += " AND b.BillDate BETWEEN @BeginDate AND @EndDate";
                // The delivery-date range is added only when both bounds are non-empty; a single
                // bound is ignored.
                if (!string.IsNullOrEmpty(jsonDatas.JHBeginDate) && !string.IsNullOrEmpty(jsonDatas.JHEndDate))
                {
                    strWhere += " AND b.DlvDate BETWEEN @JHBeginDate AND @JHEndDate";
                }
                // ZT "0" keeps orders whose IsOver is not '1'. Any other value, null included,
                // keeps those with IsOver '1', and an empty ZT adds no status condition. IsOver is
                // '1' only when UF_PD_GetBillStt returned 2.
                if (jsonDatas.ZT != "")
                {
                    if (jsonDatas.ZT == "0")
                    {
                        strWhereZT = " and BBB.IsOver<>'1' ";
                    }
                    else
                    {
                        strWhereZT = " and BBB.IsOver='1' ";
                    }
                }
                // Optional filters follow. Each is added only when its raw field is non-empty,
                // while its value is bound through the trimmed parameter.
                if (jsonDatas.ETypeID_.Length > 0)
                {
                    strWhere += " and b.ElyID=@ETypeID_ ";
                }
                if (jsonDatas.DTypeID_.Length > 0)
                {
                    // The department is matched by Path through a scalar subquery. If no
                    // department has that path, the comparison is with NULL and no order matches;
                    // more than one matching department makes SQL Server raise an error.
                    strWhere += "  and b.DeptID= (SELECT  DeptID  FROM dbo.BD_Dept WHERE Path=@DTypeID_)  ";
                }
                if (jsonDatas.PTypeID_.Length > 0)
                {
                    // Decides how PTypeID_ is read. If it equals a BD_Goods_Type Path, it is a
                    // category, and every goods item whose type path starts with it matches
                    // through @PTypeIDLike_; for example "0001" also takes types "000101" and
                    // "000102". Otherwise the value is taken as a single GoodsID.
                    if ( SQLDBManger.getDbDapperHelper(jsonDatas.DbName).QueryToDataTable(string.Format(@"SELECT 1 FROM BD_Goods_Type WHERE Path=@PTypeID_") ,pathLookupParams).Rows.Count>0)
                    {
                        // This condition lands in placeholder {2}, on the detail rows inside the
                        // totals subquery s. Because s is inner-joined, an order with no matching
                        // goods line disappears, and Total and PassTotal of a kept order sum only
                        // the matching lines.
                        sqlwhere3 = string.Format(" and p.GoodsID IN  (SELECT BW.GoodsID FROM dbo.BD_Goods BW,dbo.BD_Goods_Type BWT WHERE BW.GoodsTypeID=BWT.GoodsTypeID AND BWT.Path like @PTypeIDLike_)");
                    }
                    else
                    {
                        sqlwhere3 = " and p.GoodsID=@PTypeID_ ";
                    }
                }
                // Only "BuyOrder" selects purchase orders; any other non-empty BillType selects
                // sale orders. These are literals chosen here, not the @BillType parameter.
                if (jsonDatas.BillType.Length > 0)
                {
                    if (jsonDatas.BillType == "BuyOrder")
                    {
                        strWhereZT += " and BBB.BillType='BuyOrder' ";
                    }
                    else
                    {
                        strWhereZT += " and BBB.BillType='SaleOrder' ";
                    }
                }

                if (jsonDatas.BillCode.Length > 0)
                {
                    strWhere += " and b.BillCode like @BillCode ";
                }
                // Same path-or-ID test as for goods, against the partner type tree. Unlike the
                // goods filter, this one goes into strWhere and restricts the order headers
                // directly.
                if (jsonDatas.BTypeID_.Length > 0)
                {
                    if ( SQLDBManger.getDbDapperHelper(jsonDatas.DbName).QueryToDataTable(string.Format(@"SELECT 1 FROM BD_Btype_Type WHERE Path=@BTypeID_"),pathLookupParams).Rows.Count >0)
                    {
                        strWhere += string.Format(" and b.BTypeID IN  (SELECT BW.BTypeID FROM dbo.BD_Btype BW,dbo.BD_Btype_Type BWT WHERE BW.BtypeTypeID=BWT.BtypeTypeID AND BWT.Path like @BTypeIDLike_)");
                    }
                    else
                    {
                        strWhere += " and b.BTypeID=@BTypeID_ ";
                    }
                }
                if (jsonDatas.KTypeID_.Length > 0)
                {
                    strWhere += " and  b.WhsID = @KTypeID_ ";
                }
                if (jsonDatas.Comment.Length > 0)
                {
                    strWhere += " and  b.Description like @Comment ";
                }

                // {0} is placed four times: in each order table's header subquery and again inside
                // its totals subquery, so the header rows and the rows being summed are filtered
                // alike. {1} filters the unioned set BBB and {2} the detail lines. The second
                // argument of UF_PD_GetBillStt is 2 for sale orders and 1 for purchase orders.
                // CONVERT style 121 cut to varchar(10) gives yyyy-mm-dd. No ORDER BY is added in
                // this branch.
                strSql.AppendFormat(@"select * from ( SELECT CASE 
		                            WHEN s.stt = 2 THEN '1'
		                            ELSE '0'
	                            END AS IsOver, o.AuditStatus AS Ifaudit, o.BillNo AS BillNumberID, o.BTypeID AS BTypeID_, o.BillCode
	                            , 'SaleOrder' AS BillType, '销售订单' AS BillTypeName
	                            , CONVERT(varchar(10), o.BillDate, 121) AS BillDate, CONVERT(varchar(10), o.DlvDate, 121) AS ToDate
	                            , b.BTypeCode, b.BTypeName, e.ElyCode AS ETypeCode, e.ElyName AS ETypeName, w.WhsNO AS KTypeCode
	                            , w.WhsName AS KTypeName, d.DeptCode AS DTypeCode, d.DeptName AS DTypeName, g.ElyName AS UserName,
                                b.Adress AS Address,b.LinkMan AS Person,b.MTel AS Mobile, o.Description AS Comment
	                            , o.Summary,o.BillQty AS Qty, s.Total AS Total, s.DHTotal AS PassTotal
                            FROM (
	                            SELECT b.BillNo, BillDate, DlvDate, BillCode, StopTag
		                            , IsDraft, b.BTypeID, b.WhsID, ElyID, DeptID
		                            , BillQty, Total, [Description], Summary, AuditStatus
		                            , Creator
	                            FROM PD_SellOrdBill b
	                            WHERE 1 = 1 {0}
                            ) o
	                            INNER JOIN BD_Btype b ON b.BTypeID = o.BTypeID
	                            INNER JOIN BD_Whs w ON w.WhsID = o.WhsID
	                            INNER JOIN BD_Employee e ON e.ElyID = o.ElyID
	                            INNER JOIN dbo.BD_Employee g ON o.creator = g.ElyID
	                            INNER JOIN BD_Dept d ON d.DeptID = o.DeptID
	                            INNER JOIN (
		                            SELECT o.BillNo, SUM(p.ComQty / p.Convfactor) AS [DHQty]
			                            , SUM(p.TaxTotal) AS [Total], SUM(p.ComTotal) AS [DHTotal]
			                            , dbo.UF_PD_GetBillStt(o.BillNo, 2) AS [Stt]
		                            FROM (
			                            SELECT b.BillNo, BillDate, DlvDate, BillCode, StopTag
				                            , IsDraft, b.BTypeID, b.WhsID, ElyID, DeptID
				                            , BillQty, Total, [Description], Summary, AuditStatus
			                            FROM PD_SellOrdBill b
			                            WHERE 1 = 1 {0}
		                            ) o
			                            INNER JOIN PD_SellOrdDetail p ON p.BillNo = o.BillNo where 1=1 {2}
		                            GROUP BY o.BillNo
	                            ) s
	                            ON s.BillNo = o.BillNo
                            UNION ALL
                            SELECT CASE 
		                            WHEN s.stt = 2 THEN '1'
		                            ELSE '0'
	                            END AS IsOver, o.AuditStatus AS Ifaudit, o.BillNo AS BillNumberID, o.BTypeID AS BTypeID_, o.BillCode
	                            , 'BuyOrder' AS BillType, '采购订单' AS BillTypeName
	                            , CONVERT(varchar(10), o.BillDate, 121) AS BillDate, CONVERT(varchar(10), o.DlvDate, 121) AS ToDate
	                            , b.BTypeCode, b.BTypeName, e.ElyCode AS ETypeCode, e.ElyName AS ETypeName, w.WhsNO AS KTypeCode
	                            , w.WhsName AS KTypeName, d.DeptCode AS DTypeCode, d.DeptName AS DTypeName, g.ElyName AS UserName,
                                b.Adress AS Address,b.LinkMan AS Person,b.MTel AS Mobile, o.Description AS Comment
	                            , o.Summary,o.BillQty AS Qty, s.Total AS Total, s.DHTotal AS PassTotal
                            FROM (
	                            SELECT b.BillNo, BillDate, DlvDate, BillCode, StopTag
		                            , IsDraft, b.BTypeID, b.WhsID, ElyID, DeptID
		                            , BillQty, Total, [Description], Summary, AuditStatus
		                            , Creator
	                            FROM PD_PchOrdBill b
	                            WHERE 1 = 1 {0}
                            ) o
	                            INNER JOIN BD_Btype b ON b.BTypeID = o.BTypeID
	                            INNER JOIN BD_Whs w ON w.WhsID = o.WhsID
	                            INNER JOIN BD_Employee e ON e.ElyID = o.ElyID
	                            INNER JOIN dbo.BD_Employee g ON o.creator = g.ElyID
	                            INNER JOIN BD_Dept d ON d.DeptID = o.DeptID
	                            INNER JOIN (
		                            SELECT o.BillNo, SUM(p.ComQty / p.Convfactor) AS [DHQty]
			                            , SUM(p.TaxTotal) AS [Total], SUM(p.ComTotal) AS [DHTotal]
			                            , dbo.UF_PD_GetBillStt(o.BillNo, 1 ) AS [Stt]
		                            FROM (
			                            SELECT b.BillNo, BillDate, DlvDate, BillCode, StopTag
				                            , IsDraft, b.BTypeID, b.WhsID, ElyID, DeptID
				                            , BillQty, Total, [Description], Summary, AuditStatus
			                            FROM PD_PchOrdBill b
			                            WHERE 1 = 1 {0}
		                            ) o
			                            INNER JOIN dbo.PD_PchOrdDetail p ON p.BillNo = o.BillNo where 1=1 {2}
		                            GROUP BY o.BillNo
	                            ) s
	                            ON s.BillNo = o.BillNo ) BBB
                                where 1=1 {1}
                                ", strWhere, strWhereZT, sqlwhere3);
            }
            else
            {
                // Goods condition against detail alias D, appended only to the members that join a
                // detail table.
                string sqlwhere4 = string.Empty;    //参数
                // Replaces rather than appends, and uses alias i, which each union member gives
                // its bill header.
                strWhere = " AND i.BillDate BETWEEN @BeginDate  AND @EndDate ";
                // Same category-or-item test as the order branch; the result follows strWhere in
                // the six members that join detail rows.
                if (!string.IsNullOrEmpty(jsonDatas.PTypeID_))
                {
                    if ( SQLDBManger.getDbDapperHelper(jsonDatas.DbName).QueryToDataTable(string.Format(@"SELECT 1 FROM BD_Goods_Type WHERE Path=@PTypeID_"),pathLookupParams).Rows.Count >0)
                    {
                        sqlwhere4 = string.Format(" AND D.GoodsID IN  (SELECT BW.GoodsID FROM dbo.BD_Goods BW,dbo.BD_Goods_Type BWT WHERE BW.GoodsTypeID=BWT.GoodsTypeID AND BWT.Path like @PTypeIDLike_)");
                    }
                    else
                    {
                        sqlwhere4 = " AND D.GoodsID=@PTypeID_ ";
                    }
                }

                // Same header filters as the order branch, rewritten for alias i and shared by
                // every member through strWhere.
                if (jsonDatas.ETypeID_.Length > 0)
                {
                    strWhere += " and i.ElyID=@ETypeID_  ";
                }
                if (jsonDatas.DTypeID_.Length > 0)
                {
                    strWhere += "  and i.DeptID= (SELECT  DeptID  FROM dbo.BD_Dept WHERE Path=@DTypeID_ )  ";
                }
                if (jsonDatas.BillCode.Length > 0)
                {
                    strWhere += " and i.BillCode like @BillCode  ";
                }

                if (jsonDatas.Comment.Length > 0)
                {
                    strWhere += " and  i.Description like @Comment  ";
                }
                // Woolprocess keeps bills with IsDraft=0 and Wooldraft those with IsDraft=1; any
                // other non-order value lists both. The column is unqualified, so it resolves
                // against whichever table each member reads.
                if (jsonDatas.IsBusiness.Trim() == "Woolprocess")
                {
                    strWhere += " and IsDraft=0 ";
                }
                else if (jsonDatas.IsBusiness.Trim() == "Wooldraft")
                {
                    strWhere += " and IsDraft=1 ";
                }
                // Compared with the member tags such as 'Buy', 'SaleBack' or 'PayBill', once on
                // the outer select instead of inside every member.
                if (jsonDatas.BillType.Length > 0)
                {
                    strWhere2 += " and o.BillType=@BillType ";
                }

                // The outer SELECT wraps the union subquery o. IsOver, Ifaudit and ToDate are
                // returned empty so these columns exist under the names the order branch uses.
                // AppendFormat with no arguments still parses the text as a format string, so a
                // literal brace added to any of these fragments must be doubled.
                strSql.AppendFormat(@"SELECT '' as IsOver,'' AS Ifaudit, o.BillNo AS BillNumberID, o.BTypeID AS BTypeID_, o.BillCode
	                                    , o.BillType, o.BillTypeName
	                                    , CONVERT(varchar(10), o.BillDate, 121) AS BillDate,'' as ToDate
	                                    , ISNULL(b.BTypeCode,'') BTypeCode , ISNULL(b.BTypeName,'') BTypeName, ISNULL(e.ElyCode,'') AS ETypeCode, ISNULL(e.ElyName,'') AS ETypeName, ISNULL(w.WhsNO,'') AS KTypeCode
	                                    , ISNULL(w.WhsName,'') AS KTypeName, d.DeptCode AS DTypeCode, d.DeptName AS DTypeName, g.ElyName AS UserName,
                                        b.Adress AS Address,b.LinkMan AS Person,b.MTel AS Mobile, o.Description AS Comment
	                                    , o.Summary,o.BillQty AS Qty, o.Total AS Total
	                                    FROM (
                                    SELECT  DISTINCT I.BillNo,
		                                    I.BillDate,
		                                    I.BillCode,
		                                    'Buy' AS BillType,
		                                    '采购入库单' AS BillTypeName,
		                                    I.DeptID,
		                                    I.ElyID,I.BtypeID as BtypeID,I.WhsID as WhsID,I.BillQty, I.Total,PayRecTotal as PayRecTotal,PaidTotal as PaidTotal,'' as LogistBillNo,
		                                    Creator As CreatorID,
		                                    CONVERT(varchar(100), CreateTime, 120) AS CreateTime,
		                                    PosElyID,
		                                    CONVERT(varchar(100), PosTime, 120) AS PosTime,0 as multi
		                                    ,I.AuditStatus as AuditStatus,Summary,Creator,Description
                                    FROM PD_PchBill I INNER JOIN PD_PchDetail D ON I.BillNo=D.BillNo AND I.BillDate=D.BillDate WHERE 1=1 and i.Red=0  ");
                // Header filters, then the goods filter. DISTINCT above collapses the copies of a
                // header that the join on BillNo and BillDate produces per detail line, so a bill
                // with three matching lines is listed once. Every fragment starts with AND because
                // it follows the fixed WHERE 1=1 and i.Red=0.
                strSql.Append(strWhere + sqlwhere4);
                // Warehouse and partner conditions must be appended before the next UNION ALL so
                // they stay in this member's WHERE clause.
                if (jsonDatas.KTypeID_.Length > 0)
                {
                    strSql.Append(" and  i.WhsID = @KTypeID_ ");
                }
                // With BTypeID_ set, this same lookup runs eight times in this branch, once per
                // member that filters by partner, each before the report query executes.
                if (jsonDatas.BTypeID_.Length > 0)
                {
                    if (SQLDBManger.getDbDapperHelper(jsonDatas.DbName).QueryToDataTable(string.Format(@"SELECT 1 FROM BD_Btype_Type WHERE Path=@BTypeID_"),pathLookupParams).Rows.Count>0)
                    {
                        strSql.Append(string.Format(" and i.BTypeID IN  (SELECT BW.BTypeID FROM dbo.BD_Btype BW,dbo.BD_Btype_Type BWT WHERE BW.BtypeTypeID=BWT.BtypeTypeID AND BWT.Path like @BTypeIDLike_)"));
                    }
                    else {
                        strSql.Append(" and i.BTypeID=@BTypeID_ ");
                    }
                }

                // Purchase returns: same column list and filter sequence as the member above, read
                // from PD_PchRetBill and its details.
                strSql.AppendFormat(@"UNION ALL 
                                    SELECT  DISTINCT I.BillNo,
		                                    I.BillDate,
		                                    I.BillCode,
		                                    'BuyBack' AS BillType,
		                                    '采购退货单' AS BillTypeName,
		                                    I.DeptID,
		                                    I.ElyID,I.BtypeID as BtypeID,I.WhsID as WhsID,I.BillQty, I.Total,PayRecTotal as PayRecTotal,PaidTotal as PaidTotal,'' as LogistBillNo,
		                                    Creator As CreatorID,
		                                    CONVERT(varchar(100), CreateTime, 120) AS CreateTime,
		                                    PosElyID,
		                                    CONVERT(varchar(100), PosTime, 120) AS PosTime,0 as multi
		                                    ,I.AuditStatus as AuditStatus,Summary,Creator,Description
                                    FROM PD_PchRetBill I INNER JOIN PD_PchRetDetail D ON I.BillNo=D.BillNo AND I.BillDate=D.BillDate WHERE 1=1  and i.Red=0  
                                    ");
                strSql.Append(strWhere + sqlwhere4);
                if (jsonDatas.KTypeID_.Length > 0)
                {
                    strSql.Append(" and  i.WhsID = @KTypeID_  ");
                }
                if (jsonDatas.BTypeID_.Length > 0)
                {
                    if ( SQLDBManger.getDbDapperHelper(jsonDatas.DbName).QueryToDataTable(string.Format(@"SELECT 1 FROM BD_Btype_Type WHERE Path=@BTypeID_"),pathLookupParams).Rows.Count >0)
                    {
                        strSql.Append(string.Format(" and i.BTypeID IN  (SELECT BW.BTypeID FROM dbo.BD_Btype BW,dbo.BD_Btype_Type BWT WHERE BW.BtypeTypeID=BWT.BtypeTypeID AND BWT.Path like @BTypeIDLike_)"));
                    }
                    else
                    {
                        strSql.Append(" and i.BTypeID=@BTypeID_ ");
                    }
                }
                // The sale member is the only one returning a real LogistBillNo; the others supply
                // an empty string to keep the UNION ALL columns aligned.
                strSql.AppendFormat(@"UNION ALL 
                        SELECT  DISTINCT I.BillNo,
		                        I.BillDate,
		                        I.BillCode,
		                        'Sale' AS BillType,
		                        '销售出库单' AS BillTypeName,
		                        I.DeptID,
		                        I.ElyID,I.BtypeID as BtypeID,I.WhsID as WhsID,I.BillQty, I.Total,PayRecTotal as PayRecTotal,PaidTotal as PaidTotal,LogistBillNo as LogistBillNo,
		                        Creator As CreatorID,
		                        CONVERT(varchar(100), CreateTime, 120) AS CreateTime,
		                        PosElyID,
		                        CONVERT(varchar(100), PosTime, 120) AS PosTime,0 as multi
		                        ,I.AuditStatus as AuditStatus,Summary,Creator,Description
                        FROM PD_SellBill I INNER JOIN PD_SellDetail D ON I.BillNo=D.BillNo AND I.BillDate=D.BillDate WHERE  1=1  and i.Red=0   ");
                strSql.Append(strWhere + sqlwhere4);
                if (jsonDatas.KTypeID_.Length > 0)
                {
                    strSql.Append(" and  i.WhsID = @KTypeID_  ");
                }
                if (jsonDatas.BTypeID_.Length > 0)
                {
                    if ( SQLDBManger.getDbDapperHelper(jsonDatas.DbName).QueryToDataTable(string.Format(@"SELECT 1 FROM BD_Btype_Type WHERE Path=@BTypeID_"),pathLookupParams).Rows.Count >0)
                    {
                        strSql.Append(string.Format(" and i.BTypeID IN  (SELECT BW.BTypeID FROM dbo.BD_Btype BW,dbo.BD_Btype_Type BWT WHERE BW.BtypeTypeID=BWT.BtypeTypeID AND BWT.Path like @BTypeIDLike_)"));
                    }
                    else
                    {
                        strSql.Append(" and i.BTypeID=@BTypeID_ ");
                    }
                }
                strSql.AppendFormat(@"UNION ALL 
                            SELECT  DISTINCT I.BillNo,
		                            I.BillDate,
		                            I.BillCode,
		                            'SaleBack' AS BillType,
		                            '销售退货单' AS BillTypeName,
		                            I.DeptID,
		                            I.ElyID,I.BtypeID as BtypeID,I.WhsID as WhsID,I.BillQty,I.Total,PayRecTotal as PayRecTotal,PaidTotal as PaidTotal,'' as LogistBillNo,
		                            Creator As CreatorID,
		                            CONVERT(varchar(100), CreateTime, 120) AS CreateTime,
		                            PosElyID,
		                            CONVERT(varchar(100), PosTime, 120) AS PosTime,0 as multi
		                            ,I.AuditStatus as AuditStatus,Summary,Creator,Description
                            FROM PD_SellRetBill I INNER JOIN PD_SellRetDetail D ON I.BillNo=D.BillNo AND I.BillDate=D.BillDate WHERE  1=1 and i.Red=0  ");
                strSql.Append(strWhere + sqlwhere4);
                if (jsonDatas.KTypeID_.Length > 0)
                {
                    strSql.Append(" and  i.WhsID = @KTypeID_ ");
                }
                if (jsonDatas.BTypeID_.Length > 0)
                {
                    if (SQLDBManger.getDbDapperHelper(jsonDatas.DbName).QueryToDataTable(string.Format(@"SELECT 1 FROM BD_Btype_Type WHERE Path=@BTypeID_"),pathLookupParams).Rows.Count>0)
                    {
                        strSql.Append(string.Format(" and i.BTypeID IN  (SELECT BW.BTypeID FROM dbo.BD_Btype BW,dbo.BD_Btype_Type BWT WHERE BW.BtypeTypeID=BWT.BtypeTypeID AND BWT.Path like @BTypeIDLike_)"));
                    }
                    else
                    {
                        strSql.Append(" and i.BTypeID=@BTypeID_ ");
                    }
                }
                // Transfers carry BtypeID 0 and report the outgoing warehouse as WhsID;
                // BillTypeID=301 limits PD_AllotBill to this kind.
                strSql.AppendFormat(@"UNION ALL 
                            SELECT  DISTINCT I.BillNo,
		                            I.BillDate,
		                            I.BillCode,
		                            'SameMove' AS BillType,
		                            '同价调拨单' AS BillTypeName,
		                            I.DeptID,
		                            I.ElyID,0 as BtypeID,I.OutWhsID as WhsID,I.BillQty, I.Total,0 as PayRecTotal,0 as PaidTotal,'' as LogistBillNo,
		                            Creator As CreatorID,
		                            CONVERT(varchar(100), CreateTime, 120) AS CreateTime,
		                            PosElyID,
		                            CONVERT(varchar(100), PosTime, 120) AS PosTime,0 as multi
		                            ,I.AuditStatus as AuditStatus,Summary,Creator,Description
                            FROM PD_AllotBill I INNER JOIN PD_AllotDetail D ON I.BillNo=D.BillNo AND I.BillDate=D.BillDate WHERE  1=1  and i.Red=0   AND BillTypeID=301 ");
                strSql.Append(strWhere + sqlwhere4);
                if (jsonDatas.KTypeID_.Length > 0)
                {
                    // A transfer matches the warehouse filter when either OutWhsID or InWhsID
                    // equals @KTypeID_.
                    strSql.Append(" and  (i.OutWhsID = @KTypeID_ or i.InWhsID =@KTypeID_   ) ");
                }
                if (jsonDatas.BTypeID_.Length > 0)
                {
                    // 1<>1 is always false, so a partner filter removes every transfer instead of
                    // matching BtypeID 0.
                    strSql.Append(" and 1<>1  ");
                }
                // BillTypeID=304 selects this kind from PD_InOutWhsBill; filters follow the same
                // sequence as the purchase member.
                strSql.AppendFormat(@"UNION ALL 
                        SELECT  DISTINCT I.BillNo,
		                        I.BillDate,
		                        I.BillCode,
		                        'OtherOutBill' AS BillType,
		                        '其他出库单' AS BillTypeName,
		                        I.DeptID,
		                        I.ElyID,I.BtypeID as BtypeID,I.WhsID as WhsID,I.BillQty, I.Total,0 as PayRecTotal,0 as PaidTotal,'' as LogistBillNo,
		                        Creator As CreatorID,
		                        CONVERT(varchar(100), CreateTime, 120) AS CreateTime,
		                        PosElyID,
		                        CONVERT(varchar(100), PosTime, 120) AS PosTime,0 as multi
		                        ,I.AuditStatus as AuditStatus,Summary,Creator,Description
                        FROM PD_InOutWhsBill I INNER JOIN PD_InOutWhsDetail D ON I.BillNo=D.BillNo AND I.BillDate=D.BillDate WHERE 1=1 and i.Red=0   AND BillTypeID=304 ");
                strSql.Append(strWhere + sqlwhere4);
                if (jsonDatas.KTypeID_.Length > 0)
                {
                    strSql.Append(" and  i.WhsID = @KTypeID_  ");
                }
                if (jsonDatas.BTypeID_.Length > 0)
                {
                    if ( SQLDBManger.getDbDapperHelper(jsonDatas.DbName).QueryToDataTable(string.Format(@"SELECT 1 FROM BD_Btype_Type WHERE Path=@BTypeID_"),pathLookupParams).Rows.Count>0)
                    {
                        strSql.Append(string.Format(" and i.BTypeID IN  (SELECT BW.BTypeID FROM dbo.BD_Btype BW,dbo.BD_Btype_Type BWT WHERE BW.BtypeTypeID=BWT.BtypeTypeID AND BWT.Path like @BTypeIDLike_)"));
                    }
                    else
                    {
                        strSql.Append(" and i.BTypeID=@BTypeID_   ");
                    }
                }
                // Payment (401) and collection (402) bills share MF_PayRecBill and join no detail
                // table, so no DISTINCT is used and warehouse and quantity are constant 0.
                strSql.AppendFormat(@"UNION ALL 
                        SELECT  I.BillNo,
		                        I.BillDate,
		                        I.BillCode,
		                        'PayBill' AS BillType,
		                        '付款单' AS BillTypeName,
		                        I.DeptID,
		                        I.ElyID,I.BtypeID as BtypeID,0 as WhsID,0 as BillQty,I.Total,0 as PayRecTotal,0 as PaidTotal,'' as LogistBillNo,
		                        Creator As CreatorID,
		                        CONVERT(varchar(100), CreateTime, 120) AS CreateTime,
		                        PosElyID,
		                        CONVERT(varchar(100), PosTime, 120) AS PosTime,0 as multi
		                        ,I.AuditStatus as AuditStatus,Summary,Creator,Description
                        FROM MF_PayRecBill I  WHERE 1=1 and i.Red=0   AND  BillTypeID=401");
                // Only header conditions apply; sqlwhere4 references detail alias D, which this
                // member lacks.
                strSql.Append(strWhere + " ");
                if (jsonDatas.KTypeID_.Length > 0)
                {
                    // A warehouse filter empties this member because its rows carry no warehouse.
                    strSql.Append(" and  1<>1 ");
                }
                if (jsonDatas.BTypeID_.Length > 0)
                {
                    if ( SQLDBManger.getDbDapperHelper(jsonDatas.DbName).QueryToDataTable(string.Format(@"SELECT 1 FROM BD_Btype_Type WHERE Path=@BTypeID_"),pathLookupParams).Rows.Count>0)
                    {
                        strSql.Append(string.Format(" and i.BTypeID IN  (SELECT BW.BTypeID FROM dbo.BD_Btype BW,dbo.BD_Btype_Type BWT WHERE BW.BtypeTypeID=BWT.BtypeTypeID AND BWT.Path like @BTypeIDLike_)"));
                    }
                    else
                    {
                        strSql.Append(" and i.BTypeID=@BTypeID_  ");
                    }
                }
                // A goods filter likewise empties the member.
                if (jsonDatas.PTypeID_.Length > 0)
                {
                    sqlwhere3 = " and 1<>1 ";
                    strSql.AppendLine(sqlwhere3);
                }

                strSql.AppendFormat(@"UNION ALL 
                        SELECT  I.BillNo,
		                        I.BillDate,
		                        I.BillCode,
		                        'CollectionBill' AS BillType,
		                        '收款单' AS BillTypeName,
		                        I.DeptID,
		                        I.ElyID,I.BtypeID as BtypeID,0 as WhsID,0 as BillQty,I.Total,0 as PayRecTotal,0 as PaidTotal,'' as LogistBillNo,
		                        Creator As CreatorID,
		                        CONVERT(varchar(100), CreateTime, 120) AS CreateTime,
		                        PosElyID,
		                        CONVERT(varchar(100), PosTime, 120) AS PosTime,0 as multi
		                        ,I.AuditStatus as AuditStatus,Summary,Creator,Description
                        FROM MF_PayRecBill I  WHERE 1=1  and i.Red=0  and BillTypeID=402");
                strSql.Append(strWhere + " ");
                if (jsonDatas.KTypeID_.Length > 0)
                {
                    strSql.Append(" and  1<>1 ");
                }
                if (jsonDatas.BTypeID_.Length > 0)
                {
                    if (SQLDBManger.getDbDapperHelper(jsonDatas.DbName).QueryToDataTable(string.Format(@"SELECT 1 FROM BD_Btype_Type WHERE Path=@BTypeID_"),pathLookupParams).Rows.Count>0)
                    {
                        strSql.Append(string.Format(" and i.BTypeID IN  (SELECT BW.BTypeID FROM dbo.BD_Btype BW,dbo.BD_Btype_Type BWT WHERE BW.BtypeTypeID=BWT.BtypeTypeID AND BWT.Path like @BTypeIDLike_)"));
                    }
                    else
                    {
                        strSql.Append(" and i.BTypeID=@BTypeID_   ");
                    }
                }
                if (jsonDatas.PTypeID_.Length > 0)
                {
                    sqlwhere3 = " and 1<>1 ";
                    strSql.AppendLine(sqlwhere3);
                }

                // Cash expense bills (403) have no partner, warehouse or goods, so any of those
                // three filters turns the member into an empty set.
                strSql.AppendFormat(@"UNION ALL 
                        SELECT  I.BillNo,
		                        I.BillDate,
		                        I.BillCode,
		                        'CashBill' AS BillType,
		                        '现金费用单' AS BillTypeName,
		                        I.DeptID,
		                        I.ElyID,0 as BtypeID,0 as WhsID,0 as BillQty,I.Total,PayRecTotal as PayRecTotal,PaidTotal as PaidTotal,'' as LogistBillNo,
		                        Creator As CreatorID,
		                        CONVERT(varchar(100), CreateTime, 120) AS CreateTime,
		                        PosElyID,
		                        CONVERT(varchar(100), PosTime, 120) AS PosTime,0 as multi
		                        ,I.AuditStatus as AuditStatus,Summary,Creator,Description
                        FROM MF_FeeRecBill I WHERE 1=1 and i.Red=0   and  BillTypeID=403 ");
                strSql.Append(strWhere + " ");
                if (jsonDatas.KTypeID_.Length > 0)
                {
                    strSql.Append(" and  1<>1 ");
                }
                if (jsonDatas.BTypeID_.Length > 0)
                {
                    strSql.Append(" and  1<>1   ");
                }
                if (jsonDatas.PTypeID_.Length > 0)
                {
                    sqlwhere3 = " and 1<>1 ";
                    strSql.AppendLine(sqlwhere3);
                }

                // General expense bills (404) keep BtypeID, so a partner filter applies normally,
                // while warehouse and goods filters still empty the member.
                strSql.AppendFormat(@"UNION ALL 
                        SELECT  I.BillNo,
		                        I.BillDate,
		                        I.BillCode,
		                        'MoneyBill' AS BillType,
		                        '一般费用单' AS BillTypeName,
		                        I.DeptID,
		                        I.ElyID,I.BtypeID as BtypeID,0 as WhsID,0 as BillQty,I.Total,PayRecTotal as PayRecTotal,PaidTotal as PaidTotal,'' as LogistBillNo,
		                        Creator As CreatorID,
		                        CONVERT(varchar(100), CreateTime, 120) AS CreateTime,
		                        PosElyID,
		                        CONVERT(varchar(100), PosTime, 120) AS PosTime,0 as multi
		                        ,I.AuditStatus as AuditStatus,Summary,Creator,Description
                        FROM MF_FeeRecBill I  WHERE 1=1  and i.Red=0  AND BillTypeID=404");
                strSql.Append(strWhere + " ");
                if (jsonDatas.KTypeID_.Length > 0)
                {
                    strSql.Append(" and 1<>1 ");
                }
                if (jsonDatas.BTypeID_.Length > 0)
                {
                    if ( SQLDBManger.getDbDapperHelper(jsonDatas.DbName).QueryToDataTable(string.Format(@"SELECT 1 FROM BD_Btype_Type WHERE Path=@BTypeID_"),pathLookupParams).Rows.Count>0)
                    {
                        strSql.Append(string.Format(" and i.BTypeID IN  (SELECT BW.BTypeID FROM dbo.BD_Btype BW,dbo.BD_Btype_Type BWT WHERE BW.BtypeTypeID=BWT.BtypeTypeID AND BWT.Path like @BTypeIDLike_)"));
                    }
                    else
                    {
                        strSql.Append(" and i.BTypeID=@BTypeID_  ");
                    }
                }
                if (jsonDatas.PTypeID_.Length > 0)
                {
                    sqlwhere3 = " and 1<>1 ";
                    strSql.AppendLine(sqlwhere3);
                }

                // Closes the union as subquery o. The LEFT JOINs let rows whose WhsID or BtypeID
                // finds no match survive, with empty strings where ISNULL wraps the column. The
                // INNER JOIN on creator drops any bill whose Creator has no BD_Employee row.
                // Sorting puts the newest date first, then BillNo descending within a day.
                strSql.AppendFormat(@")	 o
	                    LEFT JOIN BD_Whs w ON o.WhsID = w.WhsID 
	                    LEFT JOIN BD_Dept d ON o.DeptID = d.DeptID 
	                    LEFT JOIN BD_Employee e ON o.ElyID = e.ElyID 
	                    LEFT JOIN BD_Employee e1 ON o.CreatorID = e1.ElyID 
	                    INNER JOIN dbo.BD_Employee g ON o.creator = g.ElyID
	                    LEFT JOIN BD_Btype b ON o.BtypeID = b.BtypeID 
                        where 1=1 {0}
	                    ORDER BY  BillDate  DESC ,BillNo Desc ", strWhere2);

            }
            IDictionary<string, dynamic> parDic = new Dictionary<string, dynamic>();
            // Paging is always requested, whichever branch built the query.
            parDic["isNeedPaging"] = true;//是否进行分页
            // CountNub is a 1-based page number: with PageSize 20, "3" gives (3-1)*20 = 40, and
            // "1" gives 0. int.Parse throws on a non-numeric or empty CountNub, and "0" gives a
            // negative start of -PageSize.
            parDic["startIndex"] = (int.Parse(jsonDatas.CountNub) - 1) * PageSize; //开始索引  
            parDic["pageLength"] = PageSize; //每页记录数  
            // Runs the finished text with the parameter array and paging options, and hands the
            // table to PhoneBackResult with "1" and an empty string.
            return PublicParmBackClass.PhoneBackResult("1", "", SQLDBManger.getDbHelper(jsonDatas.DbName).QueryTable(strSql.ToString(), parDic, parameters));
        }
     
    }
}
