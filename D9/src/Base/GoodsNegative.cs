/*
 * Lists the goods on one bill whose summed quantity exceeds the matching stock, or, for bill type
 * 202, whose negative quantity outweighs it. DataSource returns a pager whose callback binds page,
 * bill number and bill type from the query parameters. It then runs one dynamic SQL batch and
 * wraps the resulting table in an IResultData. Initialize first stores a cost-visibility flag in
 * Context and then runs base initialization. The context and query hooks are empty, and the plan
 * hook returns an empty HashObject.
 */
using System.Data;
using System.Data.Common;
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.BLL;
using D9.Cache;
using D9.DAL.Bill;

using D9.Interface.Model;
using StructureMap;
using D9.Common;
using D9.BLL.Login;

namespace D9.Base
{
    public class GoodsNegative : ReportParent
    {
        private BillPostDAL dal = new BillPostDAL();
        /// <summary>
        /// BindContext runs before base.Initialize, so CostText is already in Context when base
        /// initialization runs.
        /// </summary>
        public override void Initialize()
        {
            BindContext();
            base.Initialize();
        }
        protected override int GetMenuId()
        {
            return 99999;
        }
        /// <summary>
        /// Left empty, so no extra context setup happens on this page.
        /// </summary>
        public override void InitializeContext()
        { }
        public override IPagerDataSource DataSource(string conString)
        {
            return new GridSpPagerSource(pageParams, (param, task) =>
            {
                // The batch picks the warehouse column (OutWhsPtID for bill types 301 and 309,
                // WhsPtID otherwise) and the detail table named in PD_BillType. It builds T0 from
                // non-service goods on the bill: CostMethod 1 rows with cost price 0, plus
                // CostMethod 2 rows with InPutPrice 0 that keep their own CostPrice; type 310
                // keeps only DetailType 2. T sums quantity per goods, cost, warehouse, properties,
                // batch and dates. T1 joins stock detail on those keys, also matching CostPrice
                // for CostMethod 2.
                string sql = @"
                        DECLARE @DetailTable VARCHAR(200);
                        DECLARE @Sql NVARCHAR(MAX);
                        DECLARE @InOutName VARCHAR(20);
                        DECLARE @CostSql NVARCHAR(200);
                        DECLARE @CostMethod INT;
                        DECLARE @CostPriceSql VARCHAR(200);
                        IF @BillTypeID=301 OR @BillTypeID=309
                        BEGIN
	                        SET @InOutName='OutWhsPtID'
                        END
                        ELSE
                        BEGIN
                            SET @InOutName='WhsPtID'
                        END
                        SET @DetailTable=(SELECT BillDetail FROM PD_BillType WHERE BillTypeID=@BillTypeID);

                        SET @Sql='WITH T0 AS (
	                    SELECT                               
	                    D.GoodsID,BsQty,0 AS CostPrice,'+@InOutName+',Ppt1ID,Ppt2ID,BatchNumber,                       
	                    ProductDate,EndDate FROM '+@DetailTable+' D                             
	                    INNER JOIN BD_Goods G ON D.GoodsID=G.GoodsID WHERE BillNo=@BillNo          
	                    AND G.IsService=0   AND G.CostMethod=1 '
                        
                        IF @BillTypeID=310
                        BEGIN
                            SET @Sql+=' AND DetailType=2  '
                        END

                        SET @Sql+=' UNION ALL
                        SELECT                               
                        D.GoodsID,BsQty,D.CostPrice AS CostPrice,'+@InOutName+',Ppt1ID,Ppt2ID,BatchNumber,                       
                        ProductDate,EndDate FROM '+@DetailTable+' D                             
                        INNER JOIN BD_Goods G ON D.GoodsID=G.GoodsID WHERE BillNo=@BillNo          
                        AND G.IsService=0   AND InPutPrice=0  AND G.CostMethod=2 '
                        IF @BillTypeID=310
                        BEGIN
                        SET @Sql+=' AND DetailType=2 ), '
                        END
                        ELSE SET @Sql+=' ),'

                        SET @Sql+='T AS(
                        SELECT GoodsID,SUM(BsQty) AS Qty,CostPrice AS CostPrice,'+@InOutName+',Ppt1ID,Ppt2ID,BatchNumber,                       
                        ProductDate,EndDate FROM T0
                        GROUP BY GoodsID,CostPrice,'+@InOutName+',Ppt1ID,Ppt2ID,BatchNumber,ProductDate,EndDate ),'                       

                        SET @Sql+='
                        T1 AS ( SELECT  ROW_NUMBER() OVER (ORDER BY T.GoodsID DESC) AS ROWID,G.GoodsNo,G.GoodsName,G.Spec,G.Model,G.Place,
                        G.Remark,G.Brand,G.GoodsAbbName,T.*,s.Qty AS StockQty 
                        FROM T  
                        INNER JOIN dbo.BD_Goods G ON G.GoodsID = T.GoodsID
                        LEFT JOIN PD_GoodsStock_Detail s ON T.GoodsID=s.GoodsID 
                        AND T.'+@InOutName+'=s.WhsPtID AND s.Ppt1ID=T.Ppt1ID 
                        AND s.Ppt2ID=T.Ppt2ID AND s.BatchNumber=T.BatchNumber AND s.ProductDate=T.ProductDate 
                        AND s.EndDate=T.EndDate 
                        ';
                        IF @BillTypeID=202 SET @Sql+=' WHERE (T.Qty+ISNULL(s.Qty,0))<0 AND T.Qty<0 AND G.CostMethod=1'
                        ELSE SET @Sql+=' WHERE T.Qty>ISNULL(s.Qty,0) AND G.CostMethod=1'

                        SET @Sql+='
	                        UNION 
	                        SELECT  ROW_NUMBER() OVER (ORDER BY T.GoodsID DESC) 
	                        AS ROWID,G.GoodsNo,G.GoodsName,
	                        G.Spec,G.Model,G.Place,G.Remark,G.Brand,G.GoodsAbbName,T.*,s.Qty AS StockQty       
	                        FROM T                            
	                        INNER JOIN dbo.BD_Goods G ON G.GoodsID = T.GoodsID  
	                        LEFT JOIN PD_GoodsStock_Detail s ON T.GoodsID=s.GoodsID     
	                        AND  T.'+@InOutName+'=s.WhsPtID AND s.Ppt1ID=T.Ppt1ID                          
	                        AND s.Ppt2ID=T.Ppt2ID AND s.BatchNumber=T.BatchNumber AND s.ProductDate=T.ProductDate                    
	                        AND s.EndDate=T.EndDate  
	                        AND s.CostPrice=T.CostPrice '

                        IF @BillTypeID=202 SET @Sql+=' WHERE (T.Qty+ISNULL(s.Qty,0))<0 AND T.Qty<0 AND G.CostMethod=2)'
                        ELSE SET @Sql+=' WHERE T.Qty>ISNULL(s.Qty,0) AND G.CostMethod=2)'

                        SET @Sql+=' SELECT (SELECT COUNT(1) FROM T1) AS ''rowcount'', 
                        * FROM T1 WHERE ROWID > (@PageNo-1) * @PageSize 
                        AND ROWID <= @PageNo * @PageSize;'
                        EXEC sp_executesql @Sql,N'@PageNo INT,@PageSize INT,@BillNo INT',@PageNo,@PageSize,@BillNo;";

                IResultData data = ObjectFactory.GetInstance<IResultData>();
                // Outside type 202, T1 keeps rows whose quantity exceeds stock, with missing stock
                // counted as 0; quantity 10 against stock 4 is listed. For type 202 it keeps
                // negative quantities that stock cannot cover: -5 with stock 3 gives -2 and is
                // listed. Rows are paged by ROWID with defaults of page 1 and size 15. Page 2 at
                // size 15 returns ROWID 16 to 30, each row carrying T1's total count in rowcount.
                task.AddParameter("@PageNo", param.GetValue<int>("PageNo", 1));
                task.AddParameter("@PageSize", param.GetValue<int>("PageSize", 15));
                task.AddParameter("@BillNo", param.GetValue<int>("BillNo", 0));
                // BillTypeID is used only while building the statement text; the inner
                // sp_executesql receives PageNo, PageSize and BillNo. The default of 0 takes
                // WhsPtID, no DetailType filter and the non-202 condition.
                task.AddParameter("@BillTypeID", param.GetValue<int>("BillTypeID", 0));
                DataTable dt = task.ExecuteSQL(sql);
                data.Data = dt;
                return data;
            });
        }
        /// <summary>
        /// Left empty, so no extra query setup happens on this page.
        /// </summary>
        public override void InitializeQuery(Task task)
        { }
        public override IHashObject GetSysPlan()
        {
            // There is no saved plan, so an empty HashObject is returned.
            return new HashObject();
        }
        private void BindContext()
        {
            // Cost text is shown when the logged-in user has id 1 or when OperatorLimit grants
            // limit 1131610.
            bool limit = SessionManager.GetLoginUser().UserId == 1 ||
                OperatorLimit.GetLimit(1131610);
            Context["CostText"] = limit;
        }
    }
}
