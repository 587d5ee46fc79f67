/*
 * Builds a paged stock report over a goods-type tree and returns it with overall quantity and
 * value totals. GetStockReport parses the JSON request and then picks one of three list queries in
 * each of two table layouts, chosen by classLinear 0 or any other value. The three queries cover
 * the sub-types of an existing type path with rolled-up stock, the items filed directly under a
 * childless type path, or a single item when the value matches no type path. The warehouse filter
 * from KTypeID_ and the NotZero filter are spliced into the SQL text, while the request values
 * travel as named parameters. A separate totals query runs afterwards and ignores NotZero and
 * paging.
 */
using System;
using System.Collections.Generic;

namespace SoltaVel.CodeClass.PhoneClass.MethodClass
{
    public partial class D9PhoneReportClass : PhoneBaseClass
    {
        /// <summary>
        /// 库存报表
        /// </summary>
        public System.Net.Http.HttpResponseMessage GetStockReport(object jsonData)
        {
            // The request text is trimmed and parsed into GetStockReportRootObject. A null
            // jsonData throws on ToString. PTypeID_, KTypeID_ and CountNub must be non-null,
            // because below they are trimmed, measured or parsed without checks.
            GetStockReportRootObject getStockReportRootObject = Newtonsoft.Json.JsonConvert.DeserializeObject<GetStockReportRootObject>(jsonData.ToString().Trim());

            // Blanking the value here, before whereobj and parameters are built, carries the root
            // case into every query. For example, LIKE @PTypeID_+'%' in the totals becomes LIKE
            // '%' and matches every type path.
            if (getStockReportRootObject.PTypeID_ == "00000")
            {
                getStockReportRootObject.PTypeID_ = "";//当为顶级目录的特殊情况
            }

            //变量
            var whereobj = new
            {
                PTypeID_ = getStockReportRootObject.PTypeID_.Trim(), 
                KTypeID_ = getStockReportRootObject.KTypeID_.Trim()
            };
            // These are two carriers of the same trimmed values. whereobj goes to
            // getDbDapperHelper for the existence checks and the totals. This SqlParameter array
            // goes only to the final list query, together with the paging dictionary. Both must
            // use the names @PTypeID_ and @KTypeID_, since the SQL text refers to them by those
            // names.
            System.Data.SqlClient.SqlParameter[] parameters = new System.Data.SqlClient.SqlParameter[2]
            {
                      new System.Data.SqlClient.SqlParameter("@PTypeID_", getStockReportRootObject.PTypeID_.Trim()),
                      new System.Data.SqlClient.SqlParameter("@KTypeID_",getStockReportRootObject.KTypeID_.Trim())
            };

            #region sql

            // Holds the text of the single list query. Each branch below appends its SELECT, the
            // optional warehouse condition, the joins and the final clause in that order, so the
            // appends must keep that sequence to produce valid SQL.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            
            string sort = "";
            if (getStockReportRootObject.SortID == "1")
            {
                //数量降序
                sort = " order by cast(Qty as DECIMAL(10,2)) desc ";
            }
            else if (getStockReportRootObject.SortID == "2")
            {
                //数量升序
                sort = " order by cast(Qty as DECIMAL(10,2)) asc  ";
            }
            else if (getStockReportRootObject.SortID == "3")
            {
                //金额降序
                sort = " order by cast(Total as DECIMAL(10,2)) desc  ";
            }
            else if (getStockReportRootObject.SortID == "4")
            {
                //金额升序
                sort = " order by cast(Total as DECIMAL(10,2)) asc  ";
            }
            else if (getStockReportRootObject.SortID == "5")
            {
                //单价降序
                sort = " order by cast(Price as DECIMAL(10,2)) desc  ";
            }
            else if (getStockReportRootObject.SortID == "6")
            {
                //单价升序
                sort = " order by cast(Price as DECIMAL(10,2)) asc  ";
            }
            sort = string.Empty;
            // notzero holds an extra SQL predicate and stays empty unless NotZero is 1. It is
            // glued onto the end of an ON or WHERE clause in each branch, so its text must start
            // with ' and '.
            string notzero = string.Empty;
            if (getStockReportRootObject.NotZero == 1)
            {

                // The test reads the joined stock alias gs. A row with no stock at all has a NULL
                // Qty, so the comparison is unknown, and under a WHERE clause that row is dropped
                // just like a zero row.
                notzero = " and gs.Qty<>'0'  ";
            }

            // classLinear 0 selects the first of two SQL layouts, and any other value selects the
            // second. Both layouts run the same two existence checks to choose among their three
            // branches.
            if (getStockReportRootObject.classLinear == 0)
            {
                #region 表结构未合并
                // Branch choice starts here. If a type with exactly this Path exists, a second
                // query asks whether any type names it as parent. A yes lists the sub-types with
                // rolled-up stock, and a no lists the items filed directly under this type. When
                // the path is missing, PTypeID_ is treated as a goods ID.
                if (SoltaVel.DBManager.SQLDBManger.getDbDapperHelper(getStockReportRootObject.DbName).QueryToDataTable(string.Format("SELECT 1 FROM BD_Goods_Type WHERE Path=@PTypeID_"),
                    whereobj,
                    null,
                    60,
                    null).Rows.Count > 0)
                {
                    //路经存在 
                    if (SoltaVel.DBManager.SQLDBManger.getDbDapperHelper(getStockReportRootObject.DbName).QueryToDataTable(string.Format("SELECT 1 FROM BD_Goods_Type gt,(SELECT GoodsTypeID FROM BD_Goods_Type WHERE Path=@PTypeID_) gtt WHERE gt.parid = gtt.GoodsTypeID")
                 , whereobj,
                    null,
                    60,
                    null).Rows.Count > 0)
                    {
                        #region 有下级，显示商品类

                        // Each result row is a direct sub-type of the requested type, with its
                        // path returned as PTypeID_ and Sonnum '1'. ParID_ drops the last
                        // 5-character segment, so '0000100002' gives '00001' and a 5-character
                        // path gives '00000'. Price is Sum(Total)/Sum(Qty); Total 250 over Qty 20
                        // gives 12.50. Price falls back to '0' when the quantity sums to zero,
                        // which avoids dividing by zero. Qty and Total come back as text with two
                        // decimals, so 12 becomes '12.00'.
                        sb.AppendFormat(@"Select P.GoodsNo AS PTypeCode,P.Path as PTypeID_,CASE WHEN LEN(p.Path)=5 THEN '00000' ELSE SUBSTRING(p.path,1,LEN(p.Path)-5) end as ParID_,'1' as Sonnum,'' PStandard,'' AS PType,p.GoodsName PTypeName,  
                                         '' as Unit, CASE WHEN Cast(IsNull(SUM(GS.Qty),'0') as int)=IsNull(SUM(GS.Qty),'0')   
                                         THEN Cast(Cast(IsNull(SUM(GS.Qty),'0') as decimal(18,2)) as varchar(20))      ELSE Cast(Cast(IsNull(SUM(GS.Qty),'0') as decimal(18,2)) as varchar(20)) END as Qty,  
                                        ''  Unit1,'' AuxUnitQty,  
                                         Case When Sum(GS.Qty)<>0 Then cast(Sum(Total)/Sum(GS.Qty) AS DECIMAL(18,2)) Else '0' End as Price,      CASE WHEN Cast(IsNull(SUM(GS.Total),'0')  as int)=IsNull(SUM(GS.Total),'0')  
                                          THEN Cast(Cast(IsNull(SUM(GS.Total),'0')  as decimal(18,2)) as varchar(20))      ELSE Cast(Cast(IsNull(SUM(GS.Total),'0')  as decimal(18,2)) as varchar(20)) END as Total  
                                          From (
                                          SELECT gt.GoodsTypeID AS GoodsID, gt.TypeCode as GoodsNo,gt.TypeName as GoodsName,'' Spec,'' Model,'' Place,'' Del,gt.Path FROM BD_Goods_Type gt 
                                          WHERE gt.ParID=(SELECT GoodsTypeID FROM BD_Goods_Type WHERE Path=@PTypeID_)) P ");

                        // With NotZero the stock subquery is joined with INNER JOIN. Sub-types
                        // with no matching stock, or whose rows fail the appended Qty<>'0' test,
                        // then vanish from the list. Otherwise LEFT JOIN keeps every sub-type, and
                        // IsNull turns its empty sums into '0.00'.
                        if (getStockReportRootObject.NotZero == 1)
                        {
                            sb.AppendLine(@"  INNER join ");
                        }
                        else
                        {
                            sb.AppendLine(@" left join ");
                        }
                        sb.AppendLine(@"(   SELECT  ");
                        // parentPathLength sets how long the path prefix is that each stock row is cut to: 5 +
                        // parentPathLength. The cut is always one 5-character segment longer than the requested
                        // path. A 10-character request cuts to 15 characters, a 5-character one to
                        // 10, and the root ("") to 5. Grouping by that prefix rolls stock held in
                        // deeper types up into the direct sub-type whose path equals it.
                        int parentPathLength = 0;
                        if (getStockReportRootObject.PTypeID_.Length > 5)
                        {
                            parentPathLength = getStockReportRootObject.PTypeID_.Length; 
                        }
                        else if (getStockReportRootObject.PTypeID_.Length == 5 && getStockReportRootObject.PTypeID_ != "00000")
                        {
                            parentPathLength = 5;
                        }
                        // The path is first cast to VARCHAR(30), so any longer path is cut to 30
                        // characters before the prefix is taken. The prefix length goes into the
                        // SQL text as a literal number rather than a parameter.
                        sb.AppendLine(" SubString(CAST(gt.Path AS VARCHAR(30)),1, Len('00000')+" + parentPathLength + ")   ");

                        // Each inner row is one item per full type path, carrying the prefix
                        // computed above as path. The outer GROUP BY then sums these rows per
                        // sub-type. Stock rows reach goods and types through implicit inner joins,
                        // so stock for an item without a matching goods or type row is not
                        // counted.
                        sb.AppendFormat(@" AS path, GS.GoodsID as PTypeID,ISnull(Sum(GS.Qty),'0') as Qty,ISnull(Sum(Total),'0') as Total  
                                          From PD_GoodsStock GS,BD_Goods g,BD_Goods_Type gt
                                          WHERE g.GoodsTypeID=gt.GoodsTypeID AND g.GoodsID=gs.GoodsID ");

                        // An empty KTypeID_ skips the warehouse filter, so every warehouse counts.
                        // If KTypeID_ equals a warehouse-type Path exactly, stock is limited to
                        // warehouses of that one type. If not, KTypeID_ is compared directly with
                        // WhsID. The appended text begins with 'and' because it continues the
                        // WHERE above.
                        if (getStockReportRootObject.KTypeID_.Length > 0)
                        {

                            if (SoltaVel.DBManager.SQLDBManger.getDbDapperHelper(getStockReportRootObject.DbName).QueryToDataTable(string.Format("SELECT 1 FROM BD_Whs_Type WHERE Path=@KTypeID_"),
                                 whereobj,
                                 null,
                                 60,
                                 null).Rows.Count > 0)
                            {
                                sb.AppendFormat(@"and GS.WhsID IN  (SELECT BW.WhsID FROM dbo.BD_Whs BW,dbo.BD_Whs_Type BWT WHERE BW.WhsTypeID=BWT.WhsTypeID AND BWT.Path=@KTypeID_)");
                            }
                            else
                            {
                                sb.AppendFormat(@"and GS.WhsID =@KTypeID_");
                            }
                        }

                        // Closes the subquery, grouped per item and full path, and joins it where
                        // the cut prefix equals a sub-type path. The notzero text lands inside
                        // this ON clause, so its effect depends on the INNER or LEFT choice made
                        // above.
                        sb.AppendLine(@"  Group By GS.GoodsID,gt.Path  )GS on gs.path = p.Path " + notzero + sort);


                        // The outer GROUP BY folds all items under one sub-type into a single row.
                        // GoodsName must be listed here because it is selected as PTypeName.
                        sb.AppendLine(@" GROUP BY p.GoodsNo,p.GoodsID,p.Path,p.GoodsName");
                        #endregion
                    }
                    else
                    {
                        #region
                        //无下级 然 商品》》商品类
                        sb.AppendFormat(@"Select P.GoodsNo AS PTypeCode,P.GoodsID as PTypeID_,CASE WHEN LEN(p.Path)=5 THEN '00000' ELSE SUBSTRING(p.path,1,LEN(p.Path)-5) end as ParID_,'0' as Sonnum,p.Spec AS PStandard,p.Model AS PType,P.GoodsName as PTypeName,  
                                         Unit.UnitName1 as Unit, CASE WHEN Cast(IsNull(GS.Qty,'0') as int)=IsNull(GS.Qty,'0')   
                                         THEN Cast(Cast(IsNull(GS.Qty,'0') as decimal(18,2)) as varchar(20))      ELSE Cast(Cast(IsNull(GS.Qty,'0') as decimal(18,2)) as varchar(20)) END as Qty,  
                                         ISNULL(Unit.UnitName2,'')  Unit1,  
                                         CASE WHEN ISNULL(UnitRate3,1)>1 THEN  CASE WHEN GS.Qty>=ISNULL(Unit.UnitRate3,1) THEN  Cast(CAST(GS.Qty/Unit.UnitRate3 AS INT) as VARCHAR(20))+UnitName3 ELSE '' END ELSE '' END +''+  
                                         CASE WHEN ISNULL(Unit.UnitRate2,1)>1 THEN  
                                         CASE WHEN ISNULL(GS.Qty%nullif(ISNULL(Unit.UnitRate3,0),0),GS.Qty)>=Unit.UnitRate2 THEN  
                                         Cast(CAST(ISNULL(GS.Qty%nullif(ISNULL(Unit.UnitRate3,0),0),GS.Qty)/Unit.UnitRate2 AS INT) as VARCHAR(20))+UnitName2 ELSE '' END ELSE '' END +''+  
                                         CASE WHEN ISNULL(ISNULL(GS.Qty%nullif(ISNULL(Unit.UnitRate3,0),0),GS.Qty)%nullif(ISNULL(Unit.UnitRate2,0),0),ISNULL(GS.Qty%nullif(ISNULL(Unit.UnitRate3,0),0),GS.Qty))>0 THEN  
                                         Cast(CAST(ISNULL(ISNULL(GS.Qty%nullif(ISNULL(Unit.UnitRate3,0),0),GS.Qty)%nullif(ISNULL(Unit.UnitRate2,0),0),ISNULL(GS.Qty%nullif(ISNULL(Unit.UnitRate3,0),0),GS.Qty)) AS FLOAT) as VARCHAR(20))+UnitName1  
                                         ELSE '' END as AuxUnitQty,  
                                         CASE WHEN Cast(IsNull(GS.Price,'0') as int)=IsNull(GS.Price,'0') THEN Cast(Cast(IsNull(GS.Price,'0') as decimal(18,2)) as varchar(20))  
                                         ELSE Cast(Cast(IsNull(GS.Price,'0') as decimal(18,2)) as varchar(20)) END  as Price,      CASE WHEN Cast(IsNull(GS.Total,'0')  as int)=IsNull(GS.Total,'0')  
                                         THEN Cast(Cast(IsNull(GS.Total,'0')  as decimal(18,2)) as varchar(20))      ELSE Cast(Cast(IsNull(GS.Total,'0')  as decimal(18,2)) as varchar(20)) END as Total  
                                         From (
                                         SELECT db.GoodsID,db.GoodsNo,db.GoodsName,db.Spec,db.Model,db.Place,db.Del,gt.Path FROM BD_Goods db,BD_Goods_Type gt 
                                         WHERE db.GoodsTypeID=gt.GoodsTypeID AND gt.Path=@PTypeID_
                                         ) P   
                                         left join  ( 
                                         Select GS.GoodsID as PTypeID,SUM(ISnull(GS.Qty,'0')) as Qty,    
                                         Case When SUM(GS.Qty)<>0 Then cast(Sum(Total)/Sum(GS.Qty) AS DECIMAL(18,2)) Else '0' End as Price,     
                                         ISnull(SUM(Total),'0') as Total  From PD_GoodsStock GS ,BD_Goods db,BD_Goods_Type gt ");
                        // Stock rows are limited to items whose type Path equals @PTypeID_
                        // exactly, so stock held in deeper types is not included in this branch.
                        // The optional warehouse condition follows and extends this WHERE.
                        sb.AppendLine("WHERE db.GoodsTypeID=gt.GoodsTypeID AND db.GoodsID=gs.goodsid AND gt.Path=@PTypeID_");
                        // This is the same warehouse rule as in the sub-type branch, attached to
                        // the WHERE that was just emitted.
                        if (getStockReportRootObject.KTypeID_.Length > 0)
                        {
                            if (SoltaVel.DBManager.SQLDBManger.getDbDapperHelper(getStockReportRootObject.DbName).QueryToDataTable(string.Format("SELECT 1 FROM BD_Whs_Type WHERE Path=@KTypeID_"),
                           whereobj,
                           null,
                           60,
                           null).Rows.Count > 0)
                            {
                                sb.AppendFormat(@"and GS.WhsID IN  (SELECT BW.WhsID FROM dbo.BD_Whs BW,dbo.BD_Whs_Type BWT WHERE BW.WhsTypeID=BWT.WhsTypeID AND BWT.Path=@KTypeID_)");
                            }
                            else
                            {
                                sb.AppendFormat(@"and GS.WhsID =@KTypeID_");
                            }
                        }
                        // Closes the per-item stock subquery and joins each item's units from
                        // BD_Goods_Price. u1 keeps the row with the smallest Convfactor (UnitNum
                        // 1) as the base unit, and u2 and u3 add the rows with UnitID 2 and 3.
                        // AuxUnitQty above splits Qty by these rates. With Qty 135, UnitRate3 50
                        // and UnitRate2 10, it gives 2 of UnitName3 with 35 left, then 3 of
                        // UnitName2 with 5 left, then 5 of UnitName1. NULLIF turns a missing or
                        // zero rate into NULL, so that modulo is skipped rather than dividing by
                        // zero.
                        sb.AppendFormat(@"
                                     GROUP BY gs.goodsID
                                     )GS on p.GoodsID=gs.PTypeID   
                                     LEFT JOIN  
                                     (SELECT  u1.GoodsID AS PTypeId,u1.Convfactor as UnitRate1,Unit1 as UnitName1,u2.Convfactor as UnitRate2,Unit2 as UnitName2,u3.Convfactor as UnitRate3,Unit3 as UnitName3  
                                     FROM   
                                     (SELECT GoodsID,UnitID,Convfactor,Unit as Unit1, ROW_NUMBER() OVER (PARTITION By GoodsID ORDER BY Convfactor) as UnitNum FROM BD_Goods_Price   GROUP BY GoodsID,UnitID,Convfactor,Unit) u1  
                                     LEFT JOIN  
                                     (SELECT GoodsID,UnitID,Convfactor,Unit AS Unit2, ROW_NUMBER() OVER (PARTITION By GoodsID ORDER BY Convfactor) as UnitNum FROM BD_Goods_Price  GROUP BY GoodsID,UnitID,Convfactor,Unit) u2  
                                     ON u1.GoodsID=u2.GoodsID AND u2.UnitID=2   
                                     LEFT JOIN  
                                     (SELECT GoodsID,UnitID,Convfactor,Unit as Unit3, ROW_NUMBER() OVER (PARTITION By GoodsID ORDER BY Convfactor) as UnitNum FROM BD_Goods_Price  GROUP BY GoodsID,UnitID,Convfactor,Unit) u3   
                                     ON u1.GoodsID=u3.GoodsID AND u3.UnitID=3  
                                     WHERE u1.UnitNum=1 ) Unit on p.GoodsID=Unit.PTypeID  ");
                        // Only goods whose Del is '0' are listed. Items come from P, so through
                        // the LEFT JOINs an item with no stock still appears with Qty '0.00',
                        // unless NotZero adds its condition to this WHERE.
                        sb.AppendLine("where P.Del='0' " + notzero + sort);
                        #endregion
                    }
                }
                else
                {
                    #region
                    //不存在 ，显示商品
                    sb.AppendFormat(@"Select P.GoodsNo AS PTypeCode,P.GoodsID as PTypeID_,(SELECT gt.Path FROM BD_Goods_Type gt,BD_Goods bd WHERE bd.GoodsTypeID=gt.GoodsTypeID AND bd.GoodsID=@PTypeID_) as ParID_,'0' as Sonnum,p.Spec AS PStandard,p.Model AS PType,P.GoodsName as PTypeName,  
                                     Unit.UnitName1 as Unit, CASE WHEN Cast(IsNull(GS.Qty,'0') as int)=IsNull(GS.Qty,'0')   
                                     THEN Cast(Cast(IsNull(GS.Qty,'0') as decimal(18,2)) as varchar(20))      ELSE Cast(Cast(IsNull(GS.Qty,'0') as decimal(18,2)) as varchar(20)) END as Qty,  
                                    ISNULL(Unit.UnitName2,'')  Unit1,  
                                     CASE WHEN ISNULL(UnitRate3,1)>1 THEN  CASE WHEN GS.Qty>=ISNULL(Unit.UnitRate3,1) THEN  Cast(CAST(GS.Qty/Unit.UnitRate3 AS INT) as VARCHAR(20))+UnitName3 ELSE '' END ELSE '' END +''+  
                                     CASE WHEN ISNULL(Unit.UnitRate2,1)>1 THEN  
                                     CASE WHEN ISNULL(GS.Qty%nullif(ISNULL(Unit.UnitRate3,0),0),GS.Qty)>=Unit.UnitRate2 THEN  
                                     Cast(CAST(ISNULL(GS.Qty%nullif(ISNULL(Unit.UnitRate3,0),0),GS.Qty)/Unit.UnitRate2 AS INT) as VARCHAR(20))+UnitName2 ELSE '' END ELSE '' END +''+  
                                     CASE WHEN ISNULL(ISNULL(GS.Qty%nullif(ISNULL(Unit.UnitRate3,0),0),GS.Qty)%nullif(ISNULL(Unit.UnitRate2,0),0),ISNULL(GS.Qty%nullif(ISNULL(Unit.UnitRate3,0),0),GS.Qty))>0 THEN  
                                     Cast(CAST(ISNULL(ISNULL(GS.Qty%nullif(ISNULL(Unit.UnitRate3,0),0),GS.Qty)%nullif(ISNULL(Unit.UnitRate2,0),0),ISNULL(GS.Qty%nullif(ISNULL(Unit.UnitRate3,0),0),GS.Qty)) AS FLOAT) as VARCHAR(20))+UnitName1  
                                     ELSE '' END as AuxUnitQty,  
                                      CASE WHEN Cast(IsNull(GS.Price,'0') as int)=IsNull(GS.Price,'0') THEN Cast(Cast(IsNull(GS.Price,'0') as decimal(18,2)) as varchar(20))  
                                     ELSE Cast(Cast(IsNull(GS.Price,'0') as decimal(18,2)) as varchar(20)) END  as Price,      CASE WHEN Cast(IsNull(GS.Total,'0')  as int)=IsNull(GS.Total,'0')  
                                      THEN Cast(Cast(IsNull(GS.Total,'0')  as decimal(18,2)) as varchar(20))      ELSE Cast(Cast(IsNull(GS.Total,'0')  as decimal(18,2)) as varchar(20)) END as Total  
                                      From BD_Goods P   
                                      left join  ( 
                                      Select GS.GoodsID as PTypeID,ISnull(Sum(GS.Qty),'0') as Qty,   
                                      Case When Sum(GS.Qty)<>0 Then cast(Sum(Total)/Sum(GS.Qty) AS DECIMAL(18,2)) Else '0' End as Price,     ISnull(Sum(Total),'0') as Total  From PD_GoodsStock GS  where gs.GoodsID=@PTypeID_ ");
                    // In this branch PTypeID_ is read as a goods ID, not a type path. The list
                    // holds that item, and ParID_ is looked up as the Path of the item's type. The
                    // stock subquery is already limited to gs.GoodsID=@PTypeID_, and the warehouse
                    // condition continues its WHERE.
                    if (getStockReportRootObject.KTypeID_.Length > 0)
                    {
                        if (SoltaVel.DBManager.SQLDBManger.getDbDapperHelper(getStockReportRootObject.DbName).QueryToDataTable(string.Format("SELECT 1 FROM BD_Whs_Type WHERE Path=@KTypeID_"),
                     whereobj,
                     null,
                     60,
                     null).Rows.Count > 0)
                        {
                            sb.AppendFormat(@" and GS.WhsID IN  (SELECT BW.WhsID FROM dbo.BD_Whs BW,dbo.BD_Whs_Type BWT WHERE BW.WhsTypeID=BWT.WhsTypeID AND BWT.Path=@KTypeID_)");
                        }
                        else
                        {
                            sb.AppendFormat(@" and GS.WhsID =@KTypeID_");
                        }
                    }
                    // Closes the stock subquery and adds the same unit join as the childless-type
                    // branch, so AuxUnitQty is built the same way.
                    sb.AppendFormat(@"   
                                  Group By GS.GoodsID  
                                   )GS on p.GoodsID=gs.PTypeID   
                                 LEFT JOIN  
                                 (SELECT  u1.GoodsID AS PTypeId,u1.Convfactor as UnitRate1,Unit1 as UnitName1,u2.Convfactor as UnitRate2,Unit2 as UnitName2,u3.Convfactor as UnitRate3,Unit3 as UnitName3  
                                 FROM   
                                 (SELECT GoodsID,UnitID,Convfactor,Unit as Unit1, ROW_NUMBER() OVER (PARTITION By GoodsID ORDER BY Convfactor) as UnitNum FROM BD_Goods_Price   GROUP BY GoodsID,UnitID,Convfactor,Unit) u1  
                                 LEFT JOIN  
                                 (SELECT GoodsID,UnitID,Convfactor,Unit AS Unit2, ROW_NUMBER() OVER (PARTITION By GoodsID ORDER BY Convfactor) as UnitNum FROM BD_Goods_Price  GROUP BY GoodsID,UnitID,Convfactor,Unit) u2  
                                 ON u1.GoodsID=u2.GoodsID AND u2.UnitID=2   
                                 LEFT JOIN  
                                 (SELECT GoodsID,UnitID,Convfactor,Unit as Unit3, ROW_NUMBER() OVER (PARTITION By GoodsID ORDER BY Convfactor) as UnitNum FROM BD_Goods_Price  GROUP BY GoodsID,UnitID,Convfactor,Unit) u3   
                                 ON u1.GoodsID=u3.GoodsID AND u3.UnitID=3  
                                 WHERE u1.UnitNum=1 ) Unit on p.GoodsID=Unit.PTypeID  ");
                    // Restricts BD_Goods to the one requested ID with Del '0'. If the ID matches
                    // no item, the list comes back without rows.
                    sb.AppendLine(" where P.Del='0' AND p.GoodsID=@PTypeID_  " + notzero + sort);
                    #endregion
                }
                #endregion
            }
            else
            {
                #region 表结构合并

                // The second layout repeats the two existence checks and three branches of the
                // first. The differences are noted where they occur.
                if (SoltaVel.DBManager.SQLDBManger.getDbDapperHelper(getStockReportRootObject.DbName).QueryToDataTable(string.Format("SELECT 1 FROM BD_Goods_Type WHERE Path=@PTypeID_"),
                    whereobj,
                    null,
                    60,
                    null).Rows.Count > 0)
                {
                    //路经存在 
                    if (SoltaVel.DBManager.SQLDBManger.getDbDapperHelper(getStockReportRootObject.DbName).QueryToDataTable(string.Format("SELECT 1 FROM BD_Goods_Type gt,(SELECT GoodsTypeID FROM BD_Goods_Type WHERE Path=@PTypeID_) gtt WHERE gt.parid = gtt.GoodsTypeID")
                 , whereobj,
                    null,
                    60,
                    null).Rows.Count > 0)
                    {
                        #region 有下级，显示商品类

                        // As in the first layout, a sub-type row returns its path as PTypeID_,
                        // here with an empty PTypeName. The join is always LEFT.
                        // With NotZero, the zero-quantity condition only lands in the ON clause,
                        // so every sub-type is still listed, with Qty "0.00" when nothing matches.
                        sb.AppendFormat(@"Select P.GoodsNo AS PTypeCode,P.Path as PTypeID_,CASE WHEN LEN(p.Path)=5 THEN '00000' ELSE SUBSTRING(p.path,1,LEN(p.Path)-5) end as ParID_,'1' as Sonnum,'' PStandard,'' AS PType,'' PTypeName,  
                                            '' as Unit, CASE WHEN Cast(IsNull(SUM(GS.Qty),'0') as int)=IsNull(SUM(GS.Qty),'0')   
                                            THEN Cast(Cast(IsNull(SUM(GS.Qty),'0') as decimal(18,2)) as varchar(20))      ELSE Cast(Cast(IsNull(SUM(GS.Qty),'0') as decimal(18,2)) as varchar(20)) END as Qty,  
                                            ''  Unit1,'' AuxUnitQty,  
                                            Case When Sum(GS.Qty)<>0 Then cast(Sum(Total)/Sum(GS.Qty) AS DECIMAL(18,2)) Else '0' End as Price,      CASE WHEN Cast(IsNull(SUM(GS.Total),'0')  as int)=IsNull(SUM(GS.Total),'0')  
                                            THEN Cast(Cast(IsNull(SUM(GS.Total),'0')  as decimal(18,2)) as varchar(20))      ELSE Cast(Cast(IsNull(SUM(GS.Total),'0')  as decimal(18,2)) as varchar(20)) END as Total  
                                            From (
                                            SELECT gt.GoodsTypeID AS GoodsID, gt.TypeCode as GoodsNo,gt.TypeName as GoodsName,'' Spec,'' Model,'' Place,'' Del,gt.Path FROM BD_Goods_Type gt 
                                            WHERE gt.ParID=(SELECT GoodsTypeID FROM BD_Goods_Type WHERE Path=@PTypeID_)) P 
                                            left join  ( ");
                        // The prefix length is worked out in SQL: 5 plus LEN(@PTypeID_).
                        // The root ("") gives 5, a 5-character path gives 10,
                        // and a 10-character path gives 15.
                        sb.AppendLine(@"   SELECT SubString(CAST(gt.Path AS VARCHAR(30)),1, 5+ LEN(@PTypeID_))   ");

                        // These are the same per-item, per-path rows as in the first layout. The
                        // cut prefix is matched to the sub-type path in the join below.
                        sb.AppendFormat(@" AS path, GS.GoodsID as PTypeID,ISnull(Sum(GS.Qty),'0') as Qty,ISnull(Sum(Total),'0') as Total  
                                            From PD_GoodsStock GS,BD_Goods g,BD_Goods_Type gt
                                            WHERE g.GoodsTypeID=gt.GoodsTypeID AND g.GoodsID=gs.GoodsID ");

                        // The warehouse rule is the same as in the first layout: no filter when
                        // blank, an exact warehouse-type Path match, or otherwise a direct WhsID
                        // match.
                        if (getStockReportRootObject.KTypeID_.Length > 0)
                        {

                            if (SoltaVel.DBManager.SQLDBManger.getDbDapperHelper(getStockReportRootObject.DbName).QueryToDataTable(string.Format("SELECT 1 FROM BD_Whs_Type WHERE Path=@KTypeID_"),
                                 whereobj,
                                 null,
                                 60,
                                 null).Rows.Count > 0)
                            {
                                sb.AppendFormat(@"and GS.WhsID IN  (SELECT BW.WhsID FROM dbo.BD_Whs BW,dbo.BD_Whs_Type BWT WHERE BW.WhsTypeID=BWT.WhsTypeID AND BWT.Path=@KTypeID_)");
                            }
                            else
                            {
                                sb.AppendFormat(@"and GS.WhsID =@KTypeID_");
                            }
                        }

                        // The join key is the 5+LEN(@PTypeID_) prefix built above. Stock held in
                        // any deeper type is therefore counted under the direct sub-type whose
                        // path begins its own.
                        sb.AppendLine(@"  Group By GS.GoodsID,gt.Path  )GS on gs.path = p.Path " + notzero + sort);

                        // GoodsName is not in this GROUP BY because PTypeName is returned empty in
                        // this layout.
                        sb.AppendLine(@" GROUP BY p.GoodsNo,p.GoodsID,p.Path");
                        #endregion
                    }
                    else
                    {
                        #region
                        //无下级 然 商品》》商品类
                        sb.AppendFormat(@"Select P.GoodsNo AS PTypeCode,P.GoodsID as PTypeID_,CASE WHEN LEN(p.Path)=5 THEN '00000' ELSE SUBSTRING(p.path,1,LEN(p.Path)-5) end as ParID_,'1' as Sonnum,p.Spec AS PStandard,p.Model AS PType,P.GoodsName as PTypeName,  
                                         Unit.UnitName1 as Unit, CASE WHEN Cast(IsNull(GS.Qty,'0') as int)=IsNull(GS.Qty,'0')   
                                         THEN Cast(Cast(IsNull(GS.Qty,'0') as decimal(18,2)) as varchar(20))      ELSE Cast(Cast(IsNull(GS.Qty,'0') as decimal(18,2)) as varchar(20)) END as Qty,  
                                        ISNULL(Unit.UnitName2,'')  Unit1,  
                                         CASE WHEN ISNULL(UnitRate3,1)>1 THEN  CASE WHEN GS.Qty>=ISNULL(Unit.UnitRate3,1) THEN  Cast(CAST(GS.Qty/Unit.UnitRate3 AS INT) as VARCHAR(20))+UnitName3 ELSE '' END ELSE '' END +''+  
                                         CASE WHEN ISNULL(Unit.UnitRate2,1)>1 THEN  
                                         CASE WHEN ISNULL(GS.Qty%nullif(ISNULL(Unit.UnitRate3,0),0),GS.Qty)>=Unit.UnitRate2 THEN  
                                         Cast(CAST(ISNULL(GS.Qty%nullif(ISNULL(Unit.UnitRate3,0),0),GS.Qty)/Unit.UnitRate2 AS INT) as VARCHAR(20))+UnitName2 ELSE '' END ELSE '' END +''+  
                                         CASE WHEN ISNULL(ISNULL(GS.Qty%nullif(ISNULL(Unit.UnitRate3,0),0),GS.Qty)%nullif(ISNULL(Unit.UnitRate2,0),0),ISNULL(GS.Qty%nullif(ISNULL(Unit.UnitRate3,0),0),GS.Qty))>0 THEN  
                                         Cast(CAST(ISNULL(ISNULL(GS.Qty%nullif(ISNULL(Unit.UnitRate3,0),0),GS.Qty)%nullif(ISNULL(Unit.UnitRate2,0),0),ISNULL(GS.Qty%nullif(ISNULL(Unit.UnitRate3,0),0),GS.Qty)) AS FLOAT) as VARCHAR(20))+UnitName1  
                                         ELSE '' END as AuxUnitQty,  
                                          CASE WHEN Cast(IsNull(GS.Price,'0') as int)=IsNull(GS.Price,'0') THEN Cast(Cast(IsNull(GS.Price,'0') as decimal(18,2)) as varchar(20))  
                                         ELSE Cast(Cast(IsNull(GS.Price,'0') as decimal(18,2)) as varchar(20)) END  as Price,      CASE WHEN Cast(IsNull(GS.Total,'0')  as int)=IsNull(GS.Total,'0')  
                                          THEN Cast(Cast(IsNull(GS.Total,'0')  as decimal(18,2)) as varchar(20))      ELSE Cast(Cast(IsNull(GS.Total,'0')  as decimal(18,2)) as varchar(20)) END as Total  
                                          From (SELECT db.GoodsID,db.GoodsNo,db.GoodsName,db.Spec,db.Model,db.Place,db.Del,gt.Path FROM BD_Goods db,BD_Goods_Type gt 
                                         WHERE db.GoodsTypeID=gt.GoodsTypeID AND gt.Path=@PTypeID_");
                        // This stock subquery is summed per item in the GROUP BY further down.
                        // An item with two stock rows, for example in two warehouses, therefore
                        // still gives one result row, with Price = Sum(Total)/Sum(Qty).
                        sb.AppendLine(@"  ) P   
                                          left join  ( 
                                          Select GS.GoodsID as PTypeID,ISnull(Sum(GS.Qty),'0') as Qty,   
                                          Case When Sum(GS.Qty)<>0 Then cast(Sum(Total)/Sum(GS.Qty) AS DECIMAL(18,2)) Else '0' End as Price,ISnull(Sum(Total),'0') as Total  From PD_GoodsStock GS ,BD_Goods db,BD_Goods_Type gt ");
                        // In this layout, item rows report Sonnum '1' instead of the '0' used in
                        // the first layout. The filter otherwise matches the first layout: only
                        // items whose type Path equals @PTypeID_ exactly, followed by the optional
                        // warehouse condition.
                        sb.AppendLine("WHERE db.GoodsTypeID=gt.GoodsTypeID AND db.GoodsID=gs.goodsid AND gt.Path=@PTypeID_");
                        if (getStockReportRootObject.KTypeID_.Length > 0)
                        {
                            if (SoltaVel.DBManager.SQLDBManger.getDbDapperHelper(getStockReportRootObject.DbName).QueryToDataTable(string.Format("SELECT 1 FROM BD_Whs_Type WHERE Path=@KTypeID_"),
                           whereobj,
                           null,
                           60,
                           null).Rows.Count > 0)
                            {
                                sb.AppendFormat(@"and GS.WhsID IN  (SELECT BW.WhsID FROM dbo.BD_Whs BW,dbo.BD_Whs_Type BWT WHERE BW.WhsTypeID=BWT.WhsTypeID AND BWT.Path=@KTypeID_)");
                            }
                            else
                            {
                                sb.AppendFormat(@"and GS.WhsID =@KTypeID_");
                            }
                        }
                        // Closes the stock subquery and joins the same unit table as the first
                        // layout, which supplies the rates AuxUnitQty divides by.
                        sb.AppendFormat(@"
                                       GROUP BY gs.goodsID
                                       )GS on p.GoodsID=gs.PTypeID   
                                     LEFT JOIN  
                                     (SELECT  u1.GoodsID AS PTypeId,u1.Convfactor as UnitRate1,Unit1 as UnitName1,u2.Convfactor as UnitRate2,Unit2 as UnitName2,u3.Convfactor as UnitRate3,Unit3 as UnitName3  
                                     FROM   
                                     (SELECT GoodsID,UnitID,Convfactor,Unit as Unit1, ROW_NUMBER() OVER (PARTITION By GoodsID ORDER BY Convfactor) as UnitNum FROM BD_Goods_Price   GROUP BY GoodsID,UnitID,Convfactor,Unit) u1  
                                     LEFT JOIN  
                                     (SELECT GoodsID,UnitID,Convfactor,Unit AS Unit2, ROW_NUMBER() OVER (PARTITION By GoodsID ORDER BY Convfactor) as UnitNum FROM BD_Goods_Price  GROUP BY GoodsID,UnitID,Convfactor,Unit) u2  
                                     ON u1.GoodsID=u2.GoodsID AND u2.UnitID=2   
                                     LEFT JOIN  
                                     (SELECT GoodsID,UnitID,Convfactor,Unit as Unit3, ROW_NUMBER() OVER (PARTITION By GoodsID ORDER BY Convfactor) as UnitNum FROM BD_Goods_Price  GROUP BY GoodsID,UnitID,Convfactor,Unit) u3   
                                     ON u1.GoodsID=u3.GoodsID AND u3.UnitID=3  
                                     WHERE u1.UnitNum=1 ) Unit on p.GoodsID=Unit.PTypeID  ");
                        // As in the first layout, only Del '0' items are listed, and notzero is
                        // appended to this WHERE.
                        sb.AppendLine("where P.Del='0' " + notzero + sort);

                        #endregion
                    }
                }
                else
                {
                    #region
                    //不存在 ，显示商品
                    sb.AppendFormat(@"Select P.GoodsNo AS PTypeCode,P.GoodsID as PTypeID_,(SELECT gt.Path FROM BD_Goods_Type gt,BD_Goods bd WHERE bd.GoodsTypeID=gt.GoodsTypeID AND bd.GoodsID=@PTypeID_) as ParID_,'0' as Sonnum,p.Spec AS PStandard,p.Model AS PType,P.GoodsName as PTypeName,  
                                     Unit.UnitName1 as Unit, CASE WHEN Cast(IsNull(GS.Qty,'0') as int)=IsNull(GS.Qty,'0')   
                                     THEN Cast(Cast(IsNull(GS.Qty,'0') as decimal(18,2)) as varchar(20))      ELSE Cast(Cast(IsNull(GS.Qty,'0') as decimal(18,2)) as varchar(20)) END as Qty,  
                                    ISNULL(Unit.UnitName2,'')  Unit1,  
                                     CASE WHEN ISNULL(UnitRate3,1)>1 THEN  CASE WHEN GS.Qty>=ISNULL(Unit.UnitRate3,1) THEN  Cast(CAST(GS.Qty/Unit.UnitRate3 AS INT) as VARCHAR(20))+UnitName3 ELSE '' END ELSE '' END +''+  
                                     CASE WHEN ISNULL(Unit.UnitRate2,1)>1 THEN  
                                     CASE WHEN ISNULL(GS.Qty%nullif(ISNULL(Unit.UnitRate3,0),0),GS.Qty)>=Unit.UnitRate2 THEN  
                                     Cast(CAST(ISNULL(GS.Qty%nullif(ISNULL(Unit.UnitRate3,0),0),GS.Qty)/Unit.UnitRate2 AS INT) as VARCHAR(20))+UnitName2 ELSE '' END ELSE '' END +''+  
                                     CASE WHEN ISNULL(ISNULL(GS.Qty%nullif(ISNULL(Unit.UnitRate3,0),0),GS.Qty)%nullif(ISNULL(Unit.UnitRate2,0),0),ISNULL(GS.Qty%nullif(ISNULL(Unit.UnitRate3,0),0),GS.Qty))>0 THEN  
                                     Cast(CAST(ISNULL(ISNULL(GS.Qty%nullif(ISNULL(Unit.UnitRate3,0),0),GS.Qty)%nullif(ISNULL(Unit.UnitRate2,0),0),ISNULL(GS.Qty%nullif(ISNULL(Unit.UnitRate3,0),0),GS.Qty)) AS FLOAT) as VARCHAR(20))+UnitName1  
                                     ELSE '' END as AuxUnitQty,  
                                      CASE WHEN Cast(IsNull(GS.Price,'0') as int)=IsNull(GS.Price,'0') THEN Cast(Cast(IsNull(GS.Price,'0') as decimal(18,2)) as varchar(20))  
                                     ELSE Cast(Cast(IsNull(GS.Price,'0') as decimal(18,2)) as varchar(20)) END  as Price,      CASE WHEN Cast(IsNull(GS.Total,'0')  as int)=IsNull(GS.Total,'0')  
                                      THEN Cast(Cast(IsNull(GS.Total,'0')  as decimal(18,2)) as varchar(20))      ELSE Cast(Cast(IsNull(GS.Total,'0')  as decimal(18,2)) as varchar(20)) END as Total  
                                      From BD_Goods P   
                                      left join  ( 
                                      Select GS.GoodsID as PTypeID,ISnull(Sum(GS.Qty),'0') as Qty,   
                                      Case When Sum(GS.Qty)<>0 Then cast(Sum(Total)/Sum(GS.Qty) AS DECIMAL(18,2)) Else '0' End as Price,     ISnull(Sum(Total),'0') as Total  From PD_GoodsStock GS  where gs.GoodsID=@PTypeID_");
                    // The not-found branch builds the same SQL in both layouts. PTypeID_ is read
                    // as a goods ID, and the warehouse condition extends the stock subquery's
                    // WHERE.
                    if (getStockReportRootObject.KTypeID_.Length > 0)
                    {
                        if (SoltaVel.DBManager.SQLDBManger.getDbDapperHelper(getStockReportRootObject.DbName).QueryToDataTable(string.Format("SELECT 1 FROM BD_Whs_Type WHERE Path=@KTypeID_"),
                     whereobj,
                     null,
                     60,
                     null).Rows.Count > 0)
                        {
                            sb.AppendFormat(@" and GS.WhsID IN  (SELECT BW.WhsID FROM dbo.BD_Whs BW,dbo.BD_Whs_Type BWT WHERE BW.WhsTypeID=BWT.WhsTypeID AND BWT.Path=@KTypeID_)");
                        }
                        else
                        {
                            sb.AppendFormat(@" and GS.WhsID =@KTypeID_");
                        }
                    }
                    sb.AppendFormat(@"   
                                  Group By GS.GoodsID  
                                   )GS on p.GoodsID=gs.PTypeID   
                                 LEFT JOIN  
                                 (SELECT  u1.GoodsID AS PTypeId,u1.Convfactor as UnitRate1,Unit1 as UnitName1,u2.Convfactor as UnitRate2,Unit2 as UnitName2,u3.Convfactor as UnitRate3,Unit3 as UnitName3  
                                 FROM   
                                 (SELECT GoodsID,UnitID,Convfactor,Unit as Unit1, ROW_NUMBER() OVER (PARTITION By GoodsID ORDER BY Convfactor) as UnitNum FROM BD_Goods_Price   GROUP BY GoodsID,UnitID,Convfactor,Unit) u1  
                                 LEFT JOIN  
                                 (SELECT GoodsID,UnitID,Convfactor,Unit AS Unit2, ROW_NUMBER() OVER (PARTITION By GoodsID ORDER BY Convfactor) as UnitNum FROM BD_Goods_Price  GROUP BY GoodsID,UnitID,Convfactor,Unit) u2  
                                 ON u1.GoodsID=u2.GoodsID AND u2.UnitID=2   
                                 LEFT JOIN  
                                 (SELECT GoodsID,UnitID,Convfactor,Unit as Unit3, ROW_NUMBER() OVER (PARTITION By GoodsID ORDER BY Convfactor) as UnitNum FROM BD_Goods_Price  GROUP BY GoodsID,UnitID,Convfactor,Unit) u3   
                                 ON u1.GoodsID=u3.GoodsID AND u3.UnitID=3  
                                 WHERE u1.UnitNum=1 ) Unit on p.GoodsID=Unit.PTypeID  ");
                    // This is the only branch whose final WHERE pins p.GoodsID to @PTypeID_, so at
                    // most the single requested item is listed.
                    sb.AppendLine(" where P.Del='0' AND p.GoodsID=@PTypeID_  " + notzero + sort);
                    #endregion
                }

                #endregion
            }

            // The paging settings apply only to the list query. startIndex counts rows from zero,
            // so CountNub '3' with a PageSize of 20 gives (3 - 1) * 20 = 40. Int32.Parse throws
            // for a null or non-numeric CountNub, and a CountNub of 0 gives a negative start.
            Dictionary<string, object> pre = new Dictionary<string, object>();
            pre.Add("isNeedPaging", true);
            pre.Add("startIndex", (Int32.Parse(getStockReportRootObject.CountNub) - 1) * PageSize);
            pre.Add("pageLength", PageSize);

            #endregion

            #region 库存统计

            // The totals cover every matching stock row, whatever classLinear, the chosen branch,
            // NotZero or the page. A warehouse matches when its ID as text equals KTypeID_ or its
            // type path starts with KTypeID_. Goods match the same way against PTypeID_. With both
            // values blank, LIKE '%' matches every type, so all typed goods in all typed
            // warehouses are summed. A prefix such as '00001' also covers '0000100002'.
            string getStockReportCount = string.Format(@"SELECT CAST(SUM(Qty) AS DECIMAL(18,2)) AS SumQty,CAST(SUM(Total) AS DECIMAL(18,2))  AS SumTotal
                                        FROM PD_GoodsStock PGS
                                        WHERE 1=1
                                        --仓库条件
                                        AND PGS.WhsID IN 
                                        (
                                        SELECT BW.WhsID FROM BD_Whs BW
                                        WHERE (CAST(BW.WhsID AS VARCHAR(50))=@KTypeID_) OR WhsTypeID IN (SELECT WhsTypeID FROM dbo.BD_Whs_Type BWT WHERE [Path] LIKE @KTypeID_+'%')
                                        )
                                        --商品条件
                                        AND PGS.GoodsID IN 
                                        (
                                        SELECT BG.GoodsID FROM BD_Goods BG
                                        WHERE (CAST(BG.GoodsID AS VARCHAR(50))=@PTypeID_) OR GoodsTypeID IN (SELECT GoodsTypeID FROM dbo.BD_Goods_Type BGT WHERE [Path] LIKE @PTypeID_+'%')
                                        )");

            // The aggregate has no GROUP BY, so it returns exactly one row even when nothing
            // matches, which makes Rows[0] always present. SUM over no rows yields NULL, and
            // DBNull's ToString turns that into an empty string in reportDic.
            System.Data.DataTable dt = SoltaVel.DBManager.SQLDBManger.getDbDapperHelper(getStockReportRootObject.DbName).QueryToDataTable(getStockReportCount, whereobj, null, 60, null);
            Dictionary<string, object> reportDic = new Dictionary<string, object>();
            reportDic.Add("SumQty", dt.Rows[0]["SumQty"].ToString().Trim());
            reportDic.Add("SumTotal", dt.Rows[0]["SumTotal"].ToString().Trim());
            #endregion

            // The list query built in sb runs through a different helper, getDbHelper with
            // QueryTable, which takes the paging dictionary and the SqlParameter array. Its result
            // is stored under BodyList next to the totals.
            reportDic.Add("BodyList", SoltaVel.DBManager.SQLDBManger.getDbHelper(getStockReportRootObject.DbName).QueryTable(sb.ToString(), pre, parameters));

            // The reply wraps reportDic with the status '1' and an empty message.
            return PublicParmBackClass.PhoneBackResult("1", "", reportDic);
        }
       
        
    }
}
