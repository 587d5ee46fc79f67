/*
 * Counts warning items: customers with no recent sales, sales and purchase orders near or past
 * their delivery date, stock details near or past their end date, and goods outside their stock
 * bounds. Each method sends one T-SQL batch. The batch first asks UF_BD_IsAllBtypeLimit and/or
 * UF_BD_IsAllKtypeLimit whether the user's rows must be restricted. When a flag is 1, it appends
 * an INNER JOIN to UF_BD_BtypeLimit or UF_BD_KtypeLimit to a dynamic query, then runs that query
 * through sp_executesql with @userid passed on. Order counts come in threes per bill type:
 * everything due within the configured days, plus its two parts, already overdue and due from
 * today up to that limit.
 */
using Galbenia.Web.Script; 

namespace D9.DAL.Bill
{
    /// <summary>
    /// 预警 数据存取类 
    /// </summary>
    public class WarningInfoDAL: DALParent
    {
        /// <summary>
        /// 获取客户流失数
        /// </summary>
        /// <param name="userid">登录用户ID</param>
        /// <returns></returns>
        public int GetCustomerChurnCount(int userid)
        {
            // Days since the last sale come from datediff against today's date. CONVERT style 120
            // cut to 11 characters keeps only the yyyy-mm-dd part. With AlertDays 30, a customer
            // whose LastSalesDay is 31 days back gives 31 > 30 and is counted. AlertDays 0 leaves
            // a customer out, and so does an empty LastSalesDay.
            var sql =
            @"DECLARE @IsAllBtypeLimit INT,@sql NVARCHAR(1000)
SELECT @IsAllBtypeLimit = dbo.UF_BD_IsAllBtypeLimit(@userid)
SET @sql='
SELECT count(1) FROM dbo.BD_Btype b'
IF(@IsAllBtypeLimit=1)
	SET @sql+=' 
 INNER JOIN dbo.UF_BD_BtypeLimit(@userid) bl ON bl.BTypeID = b.BTypeID '
SET @sql+=' 
 WHERE AlertDays>0 AND LastSalesDay<>'''' AND datediff(day, LastSalesDay,CONVERT (nvarchar(11),GETDATE(),120))>AlertDays '

EXEC sp_executesql @sql, N'@userid int',@userid";
            // Only @userid is bound from C#; the alert days and the limit flags are looked up
            // inside the batch itself.
            Db.AddParameter("@userid",
                userid);
            return Db.ExecuteIntSQL(sql);
        }
        /// <summary>
        /// 获取销售逾期预警
        /// </summary>
        /// <param name="userid">登录用户ID</param>
        /// <returns></returns>
        public int GetSaleOrderAlertCount(int userid)
        {
            var sql =
            @"DECLARE @IsAllBtypeLimit INT,@sql NVARCHAR(1000),@IsAllKtypeLimit INT,@orderalertdays INT
SELECT @IsAllBtypeLimit = dbo.UF_BD_IsAllBtypeLimit(@userid)
SELECT @IsAllKtypeLimit = dbo.UF_BD_IsAllKtypeLimit(@userid)
SELECT @orderalertdays =CfgValue FROM dbo.SS_SysCfg WHERE CfgName='SaleOrderAlertDays'
SET @sql='
 

SELECT  count( distinct b.billno)  FROM dbo.PD_SellOrdBill b
inner join PD_SellOrdDetail d on b.billno=d.billno '
IF(@IsAllBtypeLimit=1)
	SET @sql+=' INNER JOIN dbo.UF_BD_BtypeLimit(@userid) bl ON bl.BTypeID = b.BTypeID '
IF(@IsAllKtypeLimit=1)
		SET @sql+='   INNER JOIN dbo.UF_BD_KtypeLimit(@userid) w ON w.WhsID = b.WhsID  '
		SET @sql+=' WHERE IsDraft=0 AND b.StopTag =0 AND d.StopTag=0 AND ComQty < BSQty AND datediff(day, CONVERT (nvarchar(11),GETDATE(),120),DlvDate)<=@orderalertdays'
 
EXEC sp_executesql @sql, N'@userid int,@orderalertdays int ',@userid,@orderalertdays";
            Db.AddParameter("@userid",
                userid);
            return Db.ExecuteIntSQL(sql);
        }
        /// <summary>
        /// 获取销售逾期数
        /// </summary>
        /// <param name="userid">登录用户ID</param>
        /// <returns></returns>
        public int GetSaleOrderOverdueCount(int userid)
        {
            // Same open-bill filter, limited to delivery dates before today: datediff from today
            // to DlvDate is negative, e.g. -2 for a bill due two days ago.
            var sql =
            @"DECLARE @IsAllBtypeLimit INT,@sql NVARCHAR(1000),@IsAllKtypeLimit INT,@orderalertdays INT
SELECT @IsAllBtypeLimit = dbo.UF_BD_IsAllBtypeLimit(@userid)
SELECT @IsAllKtypeLimit = dbo.UF_BD_IsAllKtypeLimit(@userid)
SELECT @orderalertdays =CfgValue FROM dbo.SS_SysCfg WHERE CfgName='SaleOrderAlertDays'
SET @sql='
  
SELECT count( distinct b.billno)  FROM dbo.PD_SellOrdBill b
inner join PD_SellOrdDetail d on b.billno=d.billno '
IF(@IsAllBtypeLimit=1)
	SET @sql+=' INNER JOIN dbo.UF_BD_BtypeLimit(@userid) bl ON bl.BTypeID = b.BTypeID '
IF(@IsAllKtypeLimit=1)
		SET @sql+='   INNER JOIN dbo.UF_BD_KtypeLimit(@userid) w ON w.WhsID = b.WhsID  '
		SET @sql+=' WHERE  IsDraft=0 AND b.StopTag =0 AND d.StopTag=0 AND ComQty < BSQty
AND datediff(day, CONVERT (nvarchar(11),GETDATE(),120),DlvDate)<0'
 
EXEC sp_executesql @sql, N'@userid int,@orderalertdays int',@userid,@orderalertdays
            ";
            Db.AddParameter("@userid",
                userid);
            return Db.ExecuteIntSQL(sql);
        }
        /// <summary>
        /// 获取销售预警数
        /// </summary>
        /// <param name="userid">登录用户ID</param>
        /// <returns></returns>
        public int GetSaleOrderATOverdueCount(int userid)
        {
            // Counts bills due from today (datediff 0) up to @orderalertdays. This and the overdue
            // count split the alert count by date. Each counts distinct bills, so a bill with
            // lines in both ranges appears in each of them but only once in the alert count, and
            // the two need not add up to it.
            var sql =
            @"DECLARE @IsAllBtypeLimit INT,@sql NVARCHAR(1000),@IsAllKtypeLimit INT, @orderalertdays INT
SELECT @IsAllBtypeLimit = dbo.UF_BD_IsAllBtypeLimit(@userid)
SELECT @IsAllKtypeLimit = dbo.UF_BD_IsAllKtypeLimit(@userid)
SELECT @orderalertdays =CfgValue FROM dbo.SS_SysCfg WHERE CfgName='SaleOrderAlertDays'
SET @sql='
 

SELECT count( distinct b.billno) FROM dbo.PD_SellOrdBill b
inner join PD_SellOrdDetail d on b.billno=d.billno '
IF(@IsAllBtypeLimit=1)
	SET @sql+=' INNER JOIN dbo.UF_BD_BtypeLimit(@userid) bl ON bl.BTypeID = b.BTypeID '
IF(@IsAllKtypeLimit=1)
		SET @sql+='   INNER JOIN dbo.UF_BD_KtypeLimit(@userid) w ON w.WhsID = b.WhsID  '
		SET @sql+='
WHERE  IsDraft=0 AND b.StopTag =0 AND d.StopTag=0 AND ComQty < BSQty AND datediff(day, CONVERT (nvarchar(11),GETDATE(),120),DlvDate)>=0
AND datediff(day, CONVERT (nvarchar(11),GETDATE(),120),DlvDate)<= @orderalertdays
' 
EXEC sp_executesql @sql, N'@userid int,@orderalertdays int',@userid,@orderalertdays";
            Db.AddParameter("@userid",
                userid);
            return Db.ExecuteIntSQL(sql);
        }
        /// <summary>
        /// 获取采购预警数
        /// </summary>
        /// <param name="userid">登录用户ID</param>
        /// <returns></returns>
        public int GetBuyOrderAlertCount(int userid)
        {
            // Purchase-order counterpart of the sales alert count: the same filters against
            // PD_PchOrdBill and PD_PchOrdDetail, with the window taken from BuyOrderAlertDays.
            var sql =
            @"DECLARE @IsAllBtypeLimit INT,@sql NVARCHAR(1000),@IsAllKtypeLimit INT,@orderalertdays INT
SELECT @IsAllBtypeLimit = dbo.UF_BD_IsAllBtypeLimit(@userid)
SELECT @IsAllKtypeLimit = dbo.UF_BD_IsAllKtypeLimit(@userid)
SELECT @orderalertdays =CfgValue FROM dbo.SS_SysCfg WHERE CfgName='BuyOrderAlertDays'
SET @sql='
 

SELECT count( distinct b.billno) FROM dbo.PD_PchOrdBill b
inner join PD_PchOrdDetail d on b.billno=d.billno'
IF(@IsAllBtypeLimit=1)
	SET @sql+=' INNER JOIN dbo.UF_BD_BtypeLimit(@userid) bl ON bl.BTypeID = b.BTypeID '
IF(@IsAllKtypeLimit=1)
		SET @sql+='   INNER JOIN dbo.UF_BD_KtypeLimit(@userid) w ON w.WhsID = b.WhsID  '
		SET @sql+=' WHERE  IsDraft=0 AND b.StopTag =0 AND d.StopTag=0 AND ComQty < BSQty AND datediff(day, CONVERT (nvarchar(11),GETDATE(),120),DlvDate)<=@orderalertdays'
 
EXEC sp_executesql @sql, N'@userid int,@orderalertdays int ',@userid,@orderalertdays";
            Db.AddParameter("@userid",
                userid);
            return Db.ExecuteIntSQL(sql);
        }
        /// <summary>
        /// 获取采购逾期数
        /// </summary>
        /// <param name="userid">登录用户ID</param>
        /// <returns></returns>
        public int GetBuyOrderOverdueCount(int userid)
        {
            // Purchase bills with an open line whose DlvDate is before today.
            var sql =
            @"DECLARE @IsAllBtypeLimit INT,@sql NVARCHAR(1000),@IsAllKtypeLimit INT,@orderalertdays INT
SELECT @IsAllBtypeLimit = dbo.UF_BD_IsAllBtypeLimit(@userid)
SELECT @IsAllKtypeLimit = dbo.UF_BD_IsAllKtypeLimit(@userid)
SELECT @orderalertdays =CfgValue FROM dbo.SS_SysCfg WHERE CfgName='BuyOrderAlertDays'
SET @sql='
  
SELECT  count( distinct b.billno) FROM dbo.PD_PchOrdBill b
inner join PD_PchOrdDetail d on b.billno=d.billno'
IF(@IsAllBtypeLimit=1)
	SET @sql+=' INNER JOIN dbo.UF_BD_BtypeLimit(@userid) bl ON bl.BTypeID = b.BTypeID '
IF(@IsAllKtypeLimit=1)
		SET @sql+='   INNER JOIN dbo.UF_BD_KtypeLimit(@userid)  w ON w.WhsID = b.WhsID  '
		SET @sql+=' WHERE  IsDraft=0 AND b.StopTag =0 AND d.StopTag=0 AND ComQty < BSQty AND datediff(day, CONVERT (nvarchar(11),GETDATE(),120),DlvDate)<0'
 
EXEC sp_executesql @sql, N'@userid int,@orderalertdays int',@userid,@orderalertdays
            ";
            Db.AddParameter("@userid",
                userid);
            return Db.ExecuteIntSQL(sql);
        }
        /// <summary>
        /// 获取采购预警数
        /// </summary>
        /// <param name="userid">登录用户ID</param>
        /// <returns></returns>
        public int GetBuyOrderATOverdueCount(int userid)
        {
            // Purchase bills due from today up to BuyOrderAlertDays days ahead; with the setting
            // at 5, a DlvDate 5 days out is included and one 6 days out is not.
            var sql =
                @"DECLARE @IsAllBtypeLimit INT,@sql NVARCHAR(1000),@IsAllKtypeLimit INT, @orderalertdays INT
SELECT @IsAllBtypeLimit = dbo.UF_BD_IsAllBtypeLimit(@userid)
SELECT @IsAllKtypeLimit = dbo.UF_BD_IsAllKtypeLimit(@userid)
SELECT @orderalertdays =CfgValue FROM dbo.SS_SysCfg WHERE CfgName='BuyOrderAlertDays'
SET @sql='
 



SELECT count( distinct b.billno) FROM dbo.PD_PchOrdBill b
inner join PD_PchOrdDetail d on b.billno=d.billno'
IF(@IsAllBtypeLimit=1)
	SET @sql+=' INNER JOIN dbo.UF_BD_BtypeLimit(@userid) bl ON bl.BTypeID = b.BTypeID '
IF(@IsAllKtypeLimit=1)
		SET @sql+='   INNER JOIN dbo.UF_BD_KtypeLimit(@userid) w ON w.WhsID = b.WhsID '
		SET @sql+='
WHERE  IsDraft=0 AND b.StopTag =0 AND d.StopTag=0 AND ComQty < BSQty AND  datediff(day, CONVERT (nvarchar(11),GETDATE(),120),DlvDate)>=0
AND datediff(day, CONVERT (nvarchar(11),GETDATE(),120),DlvDate)<=@orderalertdays
' 
EXEC sp_executesql @sql, N'@userid int,@orderalertdays int',@userid,@orderalertdays";
            Db.AddParameter("@userid",
                userid);
            return Db.ExecuteIntSQL(sql);
        }
        /// <summary>
        /// 获取商品临期预警数
        /// </summary>
        /// <param name="userid">登录用户ID</param>
        /// <returns></returns>
        public int GetGoodsAlertCount(int userid)
        {
            // Counts stock detail rows, not distinct goods, whose EndDate minus the goods'
            // NearbyDays is before now, so rows already past EndDate are included too. With
            // NearbyDays 7 and EndDate on the 20th, the row counts from the 13th onward. Only the
            // warehouse limit applies here, and PD_GoodsStock is joined only to reach WhsID
            // through StockID.
            var sql =
               @"
DECLARE @sql NVARCHAR(1000),@IsAllKtypeLimit INT 
SELECT @IsAllKtypeLimit = dbo.UF_BD_IsAllKtypeLimit(@userid)
SET @sql='

SELECT count(*) FROM dbo.PD_GoodsStock_Detail p 
INNER JOIN dbo.BD_Goods g ON g.GoodsID = p.GoodsID'

IF(@IsAllKtypeLimit=1)
		SET @sql+='   
		INNER JOIN dbo.PD_GoodsStock  pg ON pg.StockID = p.StockID 
		INNER JOIN dbo.UF_BD_KtypeLimit(@userid) w ON w.WhsID = pg.WhsID '

SET @sql+='
WHERE EndDate<>'''' AND DATEADD(DAY,-g.NearbyDays,p.EndDate) < GETDATE() 
 '
 EXEC sp_executesql @sql, N'@userid int',@userid";
            Db.AddParameter("@userid",
                userid);
            return Db.ExecuteIntSQL(sql);
        }
        /// <summary>
        /// 获取商品逾期预警数
        /// </summary>
        /// <param name="userid">登录用户ID</param>
        /// <returns></returns>
        public int GetGoodsOverdueCount(int userid)
        {
            // Rows whose EndDate is already earlier than the current date and time; unlike the
            // order queries, GETDATE() here keeps its time part.
            var sql =
               @"
DECLARE @sql NVARCHAR(1000),@IsAllKtypeLimit INT 
SELECT @IsAllKtypeLimit = dbo.UF_BD_IsAllKtypeLimit(@userid)
SET @sql='

SELECT count(*) FROM dbo.PD_GoodsStock_Detail p 
INNER JOIN dbo.BD_Goods g ON g.GoodsID = p.GoodsID'

IF(@IsAllKtypeLimit=1)
		SET @sql+='   
		INNER JOIN dbo.PD_GoodsStock  pg ON pg.StockID = p.StockID 
		INNER JOIN dbo.UF_BD_KtypeLimit(@userid) w ON w.WhsID = pg.WhsID '

SET @sql+='
WHERE EndDate<>'''' AND p.EndDate < GETDATE() 
 '
 EXEC sp_executesql @sql, N'@userid int',@userid";
            Db.AddParameter("@userid",
                userid);
            return Db.ExecuteIntSQL(sql);
        }
        /// <summary>
        /// 获取商品预警数
        /// </summary>
        /// <param name="userid">登录用户ID</param>
        /// <returns></returns>
        public int GetGoodsATOverdueCount(int userid)
        {
            // Rows inside the near-expiry window and not yet past EndDate. With NearbyDays 7 and
            // EndDate on the 20th, a check on the 15th passes both tests. A check on the 21st
            // fails EndDate >= GETDATE() and falls to the overdue count instead.
            var sql =
               @"
DECLARE @sql NVARCHAR(1000),@IsAllKtypeLimit INT 
SELECT @IsAllKtypeLimit = dbo.UF_BD_IsAllKtypeLimit(@userid)
SET @sql='

SELECT count(*) FROM dbo.PD_GoodsStock_Detail p 
INNER JOIN dbo.BD_Goods g ON g.GoodsID = p.GoodsID'

IF(@IsAllKtypeLimit=1)
		SET @sql+='   
		INNER JOIN dbo.PD_GoodsStock  pg ON pg.StockID = p.StockID 
		INNER JOIN dbo.UF_BD_KtypeLimit(@userid) w ON w.WhsID = pg.WhsID '
SET @sql+='
WHERE EndDate<>'''' AND DATEADD(DAY,-g.NearbyDays,p.EndDate) <= GETDATE() AND p.EndDate >= GETDATE()'
 EXEC sp_executesql @sql, N'@userid int',@userid";
            Db.AddParameter("@userid",
                userid);
            return Db.ExecuteIntSQL(sql);
        }

         
        /// <summary>
        /// 获取库存上限预警数
        /// </summary>
        /// <param name="userid">登录用户ID</param>
        /// <returns></returns>
        public int GetStockUpperBoundAlertCount(int userid)
        {
            // Builds the query from two parts. @sqlw compares each bound row's UpperBound with
            // stock summed per goods and warehouse, skipping rows with WhsID 99999. When the limit
            // flag is 2, @sqlg adds the WhsID 99999 rows, compared with stock summed across all
            // warehouses. @sqlg starts as '' so that, when it is not set, the concatenation does
            // not turn @sql into NULL. COUNT(DISTINCT goodsid) counts a goods once even if it
            // exceeds its bound in several warehouses.
            var sql =
               @"
DECLARE @sql NVARCHAR(1000),@sqlg NVARCHAR(1000)='',@sqlw NVARCHAR(1000),@IsAllKtypeLimit INT
SELECT @IsAllKtypeLimit = dbo.UF_BD_IsAllKtypeLimit(@userid)


SET @sqlw='
 SELECT P.GoodsID FROM  dbo.PD_GoodsStock_Bound p LEFT JOIN (
 SELECT isnull(SUM(Qty),0) AS qty,GoodsID,WhsID FROM dbo.PD_GoodsStock GROUP BY GoodsID,WhsID) a
   ON p.GoodsID = a.GoodsID AND p.WhsID = a.WhsID
'
 IF(@IsAllKtypeLimit=1)
 SET @sqlw+=' INNER JOIN dbo.UF_BD_KtypeLimit(@userid) w ON w.WhsID = a.WhsID'
 SET @sqlw+=' WHERE ISNULL(a.qty,0) > p.UpperBound  AND P.WhsID<>99999'
 
 
 IF(@IsAllKtypeLimit=2)
SET @sqlg='UNION ALL SELECT P.GoodsID FROM dbo.PD_GoodsStock_Bound p LEFT JOIN (SELECT isnull(SUM(Qty),0) AS qty,GoodsID FROM dbo.PD_GoodsStock  GROUP  BY GoodsID) a
  ON p.GoodsID = a.GoodsID
 WHERE  ISNULL(a.qty,0)>p.UpperBound and p.whsid=99999'
SET @sql='
 SELECT COUNT(DISTINCT goodsid) FROM (  
  '+@sqlw+' 
  '+@sqlg+'
 )a'
 
 EXEC sp_executesql @sql, N'@userid int',@userid";
            Db.AddParameter("@userid",
                userid);
            return Db.ExecuteIntSQL(sql);
        }

        /// <summary>
        /// 获取库存下限预警数
        /// </summary>
        /// <param name="userid">登录用户ID</param>
        /// <returns></returns>
        public int GetStockLowerBoundAlertCount(int userid)
        {
            // Same two-part build for lower bounds. Because of the LEFT JOIN and ISNULL, a bound
            // row with no stock at all counts as quantity 0: LowerBound 10 with no PD_GoodsStock
            // rows gives 0 < 10, and the goods is counted. The warehouse limit joins on the bound
            // row's WhsID, so such rows still pass when their warehouse is allowed.
            var sql =
               @"
DECLARE @sql NVARCHAR(1000),@sqlg NVARCHAR(1000)='',@sqlw NVARCHAR(1000),@IsAllKtypeLimit INT
SELECT @IsAllKtypeLimit = dbo.UF_BD_IsAllKtypeLimit(@userid)


SET @sqlw='
 SELECT P.GoodsID FROM dbo.PD_GoodsStock_Bound p LEFT JOIN (
 SELECT isnull(SUM(Qty),0) AS qty,GoodsID,WhsID FROM dbo.PD_GoodsStock GROUP BY GoodsID,WhsID) a
 ON p.GoodsID = a.GoodsID AND p.WhsID = a.WhsID
'
 IF(@IsAllKtypeLimit=1)
 SET @sqlw+=' INNER JOIN dbo.UF_BD_KtypeLimit(@userid) w ON w.WhsID = p.WhsID'
 SET @sqlw+=' WHERE ISNULL(a.qty,0)<p.LowerBound AND P.WhsID<>99999'
 
 
 IF(@IsAllKtypeLimit=2)
SET @sqlg='UNION ALL SELECT P.GoodsID FROM dbo.PD_GoodsStock_Bound  p LEFT JOIN (SELECT isnull(SUM(Qty),0) AS qty,GoodsID FROM dbo.PD_GoodsStock  GROUP  BY GoodsID) a ON p.GoodsID = a.GoodsID
 WHERE ISNULL(a.qty,0)<p.LowerBound and p.whsid=99999  '
SET @sql='
 SELECT COUNT(DISTINCT goodsid) FROM (  
  '+@sqlw+' 
  '+@sqlg+'
 )a'
 
 EXEC sp_executesql @sql, N'@userid int',@userid";
            Db.AddParameter("@userid",
                userid);
            return Db.ExecuteIntSQL(sql);
        }
    }  
}
