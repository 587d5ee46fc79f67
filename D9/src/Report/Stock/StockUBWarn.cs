/*
 * Serves a paged stock report that checks goods against an upper bound, filtered by warehouse,
 * goods type and goods text fields. DataSource hands GridSpPagerSource three delegates. The first
 * reads a flag from the request. The second runs a row query on UP_PD_StockUBWarn and appends
 * computed Price and OverTotal columns. The third runs a totals query on UP_PD_StockUBWarnSum with
 * the same filters. GetDefaultWhs asks UF_BD_IsAllKtypeLimit about the current operator, and its
 * answer drives both the IsDefaultAll context flag and the warehouse in GetSysPlan's default plan.
 */
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.BLL;
using D9.Common;
using D9.Interface.Model;
using StructureMap;
using System;
using System.Collections.Generic;
using System.Data;

namespace D9.Report.Stock
{
    [NeedLogin]
    public class StockUBWarn : ReportParent
    {
        /// <summary>
        /// IsDefaultAll is true only when GetDefaultWhs filled its hash, that is when
        /// UF_BD_IsAllKtypeLimit returned 2 for the operator; building the context therefore costs
        /// one database call.
        /// </summary>
        public override void InitializeContext()
        {
            Context["IsDefaultAll"] = GetDefaultWhs().Keys.Count > 0;
        }
        public override IPagerDataSource DataSource(string conString)
        {
            // After pageParams come, in order, the IsContinueFirst reader, the row query and the
            // totals query; each query delegate adds its own parameters to the task it receives.
            return new GridSpPagerSource(
                 pageParams,
                (re, task) =>
                {
                    // A request without IsContinueFirst yields false.
                    return re.GetValue("IsContinueFirst", false);
                },
                (queryParam, task) =>
                {
                    IResultData resultData = ObjectFactory.GetInstance<IResultData>();
                   
                    task.AddParameter("@PageNo", queryParam.GetValue("PageNo", 1));//页码
                    task.AddParameter("@PageSize", queryParam.GetValue("PageSize", 15));//页大小
                    task.AddParameter("@WhsID", queryParam.GetValue("WhsID", string.Empty));//仓库
                    int goodsTypeId;
                    // Any GoodsTypeID that is not an integer string, including the empty default,
                    // is sent as 0: "12" becomes 12, "abc" becomes 0.
                    if (int.TryParse(queryParam.GetValue("GoodsTypeID", string.Empty), out goodsTypeId))
                    {
                        task.AddParameter("@GoodsTypeID", goodsTypeId);//商品类别
                    }
                    else
                    {
                        task.AddParameter("@GoodsTypeID", 0);//商品类别
                    }
                    // GoodsNoMatch falls back to 1 while every other match mode falls back to 0,
                    // the same values GetSysPlan writes into the default plan.
                    task.AddParameter("@GoodsNoMatch", queryParam.GetValue("GoodsNoMatch", 1));//商品编号匹配方式
                    task.AddParameter("@GoodsNo", queryParam.GetValue("GoodsNo", string.Empty));//商品编号
                    task.AddParameter("@GoodsNameMatch", queryParam.GetValue("GoodsNameMatch", 0));//商品全称匹配方式
                    task.AddParameter("@GoodsName", queryParam.GetValue("GoodsName", string.Empty));//商品全称
                    task.AddParameter("@Model", queryParam.GetValue("Model", string.Empty));//商品型号
                    task.AddParameter("@ModelMatch", queryParam.GetValue("ModelMatch", 0));//商品型号匹配方式
                    task.AddParameter("@AbbName", queryParam.GetValue("AbbName", string.Empty));//商品简称
                    task.AddParameter("@AbbNameMatch", queryParam.GetValue("AbbNameMatch", 0));//商品简称匹配方式
                    task.AddParameter("@Brand", queryParam.GetValue("Brand", string.Empty));//商品品牌
                    task.AddParameter("@BrandMatch", queryParam.GetValue("BrandMatch", 0));//商品品牌匹配方式
                    task.AddParameter("@Spec", queryParam.GetValue("Spec", string.Empty));//商品规格
                    task.AddParameter("@SpecMatch", queryParam.GetValue("SpecMatch", 0));//商品规格匹配方式
                    task.AddParameter("@BarCode", queryParam.GetValue("BarCode", string.Empty));//商品条码
                    task.AddParameter("@BarCodeMatch", queryParam.GetValue("BarCodeMatch", 0));//商品条码匹配方式
                    // The operator comes from the session, never from queryParam.
                    task.AddParameter("@OperatorID", SessionManager.UserID);

                    DataTable dt = task.ExecuteProcedure("UP_PD_StockUBWarn");

                    // Price and OverTotal are added after the procedure returns, so they exist
                    // only in this DataTable and are filled row by row below.
                    Type decType = typeof(decimal);
                    dt.Columns.Add(new DataColumn("Price", decType));
                    dt.Columns.Add(new DataColumn("OverTotal", decType));
                    NewD9Settings dit = D9DitSettingsSession.GetDitSessionValue();
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Convert.ToDecimal throws on DBNull, so Total, StockQty and UpperBound
                        // need values in every returned row.
                        decimal total = Convert.ToDecimal(dr["Total"]);
                        decimal quantity = Convert.ToDecimal(dr["StockQty"]);
                        // Price is the unit cost Total / StockQty rounded to PriceDit places; a
                        // zero StockQty gives 0 instead of dividing by zero. Example: Total 1000
                        // and StockQty 40 give Price 25.
                        decimal price = quantity == 0 ? 0 : Math_D9.roundTo(total / quantity, dit.PriceDit);
                        decimal top = Convert.ToDecimal(dr["UpperBound"]);
                        // OverTotal is Total less UpperBound units at Price, that product rounded
                        // to TotalDit places. Continuing with UpperBound 30: 25 * 30 = 750, so
                        // OverTotal = 1000 - 750 = 250; with a positive Price, a StockQty below
                        // UpperBound gives a negative result.
                        decimal overTotal = total - Math_D9.roundTo(price * top, dit.TotalDit);
                        dr["Price"] = price;
                        dr["OverTotal"] = overTotal;
                    }
                    resultData.Data = dt;
                    return resultData;
                },
                (queryParam, task) =>
                {
                    // Totals query: it sends the same filters and operator as the row query but no
                    // PageNo or PageSize.
                    IHashObject re = new HashObject();
                    task.AddParameter("@WhsID", queryParam.GetValue("WhsID", string.Empty));//仓库
                    int goodsTypeId;
                    if (int.TryParse(queryParam.GetValue("GoodsTypeID", string.Empty), out goodsTypeId))
                    {
                        task.AddParameter("@GoodsTypeID", goodsTypeId);//商品类别
                    }
                    else
                    {
                        task.AddParameter("@GoodsTypeID", 0);//商品类别
                    }
                    task.AddParameter("@GoodsNoMatch", queryParam.GetValue("GoodsNoMatch", 1));//商品编号匹配方式
                    task.AddParameter("@GoodsNo", queryParam.GetValue("GoodsNo", string.Empty));//商品编号
                    task.AddParameter("@GoodsNameMatch", queryParam.GetValue("GoodsNameMatch", 0));//商品全称匹配方式
                    task.AddParameter("@GoodsName", queryParam.GetValue("GoodsName", string.Empty));//商品全称
                    task.AddParameter("@Model", queryParam.GetValue("Model", string.Empty));//商品型号
                    task.AddParameter("@ModelMatch", queryParam.GetValue("ModelMatch", 0));//商品型号匹配方式
                    task.AddParameter("@AbbName", queryParam.GetValue("AbbName", string.Empty));//商品简称
                    task.AddParameter("@AbbNameMatch", queryParam.GetValue("AbbNameMatch", 0));//商品简称匹配方式
                    task.AddParameter("@Brand", queryParam.GetValue("Brand", string.Empty));//商品品牌
                    task.AddParameter("@BrandMatch", queryParam.GetValue("BrandMatch", 0));//商品品牌匹配方式
                    task.AddParameter("@Spec", queryParam.GetValue("Spec", string.Empty));//商品规格
                    task.AddParameter("@SpecMatch", queryParam.GetValue("SpecMatch", 0));//商品规格匹配方式
                    task.AddParameter("@BarCode", queryParam.GetValue("BarCode", string.Empty));//商品条码
                    task.AddParameter("@BarCodeMatch", queryParam.GetValue("BarCodeMatch", 0));//商品条码匹配方式
                    task.AddParameter("@OperatorID", SessionManager.UserID);

                    DataTable dt = task.ExecuteProcedure("UP_PD_StockUBWarnSum");
                    // Every column of the first row is copied under its own column name; a null or
                    // empty table leaves the returned hash empty.
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        foreach (DataColumn dc in dt.Columns)
                        {
                            re[dc.ColumnName] = dt.Rows[0][dc.ColumnName];
                        }
                    }
                    return re;
                }
                );
        }
        /// <summary>
        /// Adds nothing; all task parameters are added inside the DataSource delegates.
        /// </summary>
        public override void InitializeQuery(Galbenia.Task.Task task)
        {

        }

        protected override int GetMenuId()
        {
            return 2017;
        }

        /// <summary>
        /// Opens and disposes its own Task on the session connection string. Only a return value of
        /// 2 from UF_BD_IsAllKtypeLimit puts WhsID 99999 and WhsName "全部仓库" into the hash; any
        /// other value leaves it empty.
        /// </summary>
        private IHashObject GetDefaultWhs()
        {
            IHashObject re = new HashObject();
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                task.AddParameter("@OperatorID", SessionManager.UserID);
                if (task.ExecuteReturnValueProcedure("UF_BD_IsAllKtypeLimit") == 2)
                {
                    re["WhsID"] = 99999;
                    re["WhsName"] = "全部仓库";
                }
            }
            return re;
        }

        /// <summary>
        /// Default plan whose match modes equal the row query's fallbacks; the warehouse keys are
        /// merged in only when GetDefaultWhs filled them, which costs a second database call.
        /// </summary>
        public override IHashObject GetSysPlan()
        {
            IHashObject r = new HashObject();
            r["GoodsNoMatch"] = 1;
            GetDefaultWhs().CopyTo(r);
            r["GoodsNameMatch"] = 0;
            r["ModelMatch"] = 0;
            r["AbbNameMatch"] = 0;
            r["BrandMatch"] = 0;
            r["SpecMatch"] = 0;
            r["BarCodeMatch"] = 0;
            return r;
        }
    }
}
