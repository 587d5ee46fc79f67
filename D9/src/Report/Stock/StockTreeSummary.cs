/*
 * Serves a paged stock summary browsed as a tree, plus two web methods that count entries around a
 * goods type. DataSource passes the same request filters, together with ParID, ParType and
 * DataType, to UP_PD_StockTreeSummary for the page rows and to UP_PD_StockTreeSummarySum for the
 * totals. BindLimit extends the base permission hash with a CostPrice flag that is also placed in
 * Context. InitializeContext exposes the menu id.
 */
using System;
using System.Data;
using Galbenia.Task;
using D9.BLL;
using D9.BLL.Login;
using D9.Interface.Model;
using StructureMap;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;

namespace D9.Report.Stock
{
    public class StockTreeSummary : ReportParent
    {
        public override IPagerDataSource DataSource(string conString)
        {
            // Row loader. Every filter has a default, so an empty request reads ParID 0, ParType 0
            // and DataType 0 with blank text filters.
            return new GridSpPagerSource(this.pageParams, (queryParam, task) =>
            {
                var result = ObjectFactory.GetInstance<IResultData>();
                task.AddParameter("@PageNo", queryParam.GetValue("PageNo", 1));
                task.AddParameter("@PageSize", queryParam.GetValue("PageSize", 15));
                task.AddParameter("@ParID", queryParam.GetValue("ParID", 0));
                task.AddParameter("@ParType", queryParam.GetValue("ParType", 0));
                task.AddParameter("@DataType", queryParam.GetValue("DataType", 0));
                task.AddParameter("@WhsID", queryParam.GetValue("WhsID", ""));
                task.AddParameter("@GoodsNo", queryParam.GetValue("GoodsNo", ""));
                task.AddParameter("@GoodsNoMatch", queryParam.GetValue("GoodsNoMatch", 0));
                task.AddParameter("@GoodsName", queryParam.GetValue("GoodsName", ""));
                task.AddParameter("@GoodsNameMatch", queryParam.GetValue("GoodsNameMatch", 0));
                task.AddParameter("@Model", queryParam.GetValue("Model", ""));
                task.AddParameter("@ModelMatch", queryParam.GetValue("ModelMatch", 0));
                task.AddParameter("@GoodsAbbName", queryParam.GetValue("GoodsAbbName", ""));
                task.AddParameter("@AbbNameMatch", queryParam.GetValue("AbbNameMatch", 0));
                task.AddParameter("@Brand", queryParam.GetValue("Brand", ""));
                task.AddParameter("@BrandMatch", queryParam.GetValue("BrandMatch", 0));
                task.AddParameter("@Spec", queryParam.GetValue("Spec", ""));
                task.AddParameter("@SpecMatch", queryParam.GetValue("SpecMatch", 0));
                task.AddParameter("@BarCode", queryParam.GetValue<string>("BarCode",""));
                task.AddParameter("@BarCodeMatch", queryParam.GetValue<int>("BarCodeMatch", 0));
                task.AddParameter("@ShowStop", queryParam.GetValue<bool>("ShowStop", false)); //带 停用的
                task.AddParameter("@OperatorID", SessionManager.UserID);
                DataTable summary = task.ExecuteProcedure(pname: "UP_PD_StockTreeSummary");
                result.Data = summary;
                return result;
            }, (queryParam, task) =>
            {
                IHashObject sourSumData = new HashObject();
                var result = ObjectFactory.GetInstance<IResultData>();
                task.AddParameter("@PageNo", queryParam.GetValue("PageNo", 1));
                task.AddParameter("@PageSize", queryParam.GetValue("PageSize", 15));
                task.AddParameter("@ParID", queryParam.GetValue("ParID", 0));
                task.AddParameter("@ParType", queryParam.GetValue("ParType", 0));
                task.AddParameter("@DataType", queryParam.GetValue("DataType", 0));
                task.AddParameter("@WhsID", queryParam.GetValue("WhsID", ""));
                task.AddParameter("@GoodsNo", queryParam.GetValue("GoodsNo", ""));
                task.AddParameter("@GoodsNoMatch", queryParam.GetValue("GoodsNoMatch", 0));
                task.AddParameter("@GoodsName", queryParam.GetValue("GoodsName", ""));
                task.AddParameter("@GoodsNameMatch", queryParam.GetValue("GoodsNameMatch", 0));
                task.AddParameter("@Model", queryParam.GetValue("Model", ""));
                task.AddParameter("@ModelMatch", queryParam.GetValue("ModelMatch", 0));
                task.AddParameter("@GoodsAbbName", queryParam.GetValue("GoodsAbbName", ""));
                task.AddParameter("@AbbNameMatch", queryParam.GetValue("AbbNameMatch", 0));
                task.AddParameter("@Brand", queryParam.GetValue("Brand", ""));
                task.AddParameter("@BrandMatch", queryParam.GetValue("BrandMatch", 0));
                task.AddParameter("@Spec", queryParam.GetValue("Spec", ""));
                task.AddParameter("@SpecMatch", queryParam.GetValue("SpecMatch", 0));
                task.AddParameter("@BarCode", queryParam.GetValue<string>("BarCode",""));
                task.AddParameter("@BarCodeMatch", queryParam.GetValue<int>("BarCodeMatch", 0));
                task.AddParameter("@ShowStop", queryParam.GetValue<bool>("ShowStop", false)); //带 停用的
                task.AddParameter("@OperatorID", SessionManager.UserID);
                DataTable sumData = task.ExecuteProcedure(pname: "UP_PD_StockTreeSummarySum");
                // A null or empty result returns an empty HashObject, so the grid then gets no
                // Qty, DeputyUnitQty or Total keys.
                if (null!=sumData && sumData.Rows.Count >0)
                {
                    sourSumData["Qty"] = sumData.Rows[0]["Qty"];
                    sourSumData["DeputyUnitQty"] = sumData.Rows[0]["DeputyUnitQty"];
                    // Total is normalised: a DBNull or empty value, whose ToString is empty,
                    // becomes 0 both in the returned hash and in the table row itself. Qty and
                    // DeputyUnitQty are copied unchanged, so they may still be DBNull.
                    sourSumData["Total"] = sumData.Rows[0]["Total"] = string.IsNullOrEmpty(sumData.Rows[0]["Total"].ToString()) ? 0 : sumData.Rows[0]["Total"];
                }
                return sourSumData;
            });
        }
        /// <summary>
        /// Returns 0 for goodsTypeID 1 without touching the database. Any other id returns the
        /// number of BD_Goods_Type rows whose GoodsTypeID equals it, using a parameterized query on
        /// the session connection.
        /// </summary>
        [WebMethod]
        public int GetUpCount(int goodsTypeID)
        {
            if (goodsTypeID == 1)
            {
                return 0;
            }
            string sql = "SELECT COUNT(*) FROM BD_Goods_Type WHERE GoodsTypeID=@GoodsTypeID";
            // The using block disposes the DbHelper once the count has been returned.
            using (DbHelper task = new DbHelper(SessionManager.ConnectionString))
            {
                task.AddParameter("@GoodsTypeID", goodsTypeID);
                return task.ExecuteIntSQL(sql);
            }

        }

        /// <summary>
        /// SonNum 0 counts goods rows in the given type; any other SonNum counts the types whose
        /// ParID is the given id. Example: GetDownCount(5, 0) counts BD_Goods rows with GoodsTypeID
        /// 5, and GetDownCount(5, 2) counts BD_Goods_Type rows with ParID 5. SonNum only picks the
        /// query and is not sent to the database.
        /// </summary>
        [WebMethod]
        public int GetDownCount(int goodsTypeID, int SonNum)
        {
            if (SonNum == 0)
            {
                string sql = "SELECT COUNT(*) FROM dbo.BD_Goods WHERE GoodsTypeID=@GoodsTypeID";
                using (DbHelper task = new DbHelper(SessionManager.ConnectionString))
                {
                    task.AddParameter("@GoodsTypeID", goodsTypeID);
                    return task.ExecuteIntSQL(sql);
                }
            }
            else
            {
                string sql = "SELECT COUNT(*) FROM BD_Goods_Type WHERE ParID=@GoodsTypeID";
                using (DbHelper task = new DbHelper(SessionManager.ConnectionString))
                {
                    task.AddParameter("@GoodsTypeID", goodsTypeID);
                    return task.ExecuteIntSQL(sql);
                }
            }

        }

        /// <summary>
        /// No plan defaults for this report: returns an empty HashObject.
        /// </summary>
        public override IHashObject GetSysPlan()
        {
            return new HashObject();
        }

        public override void InitializeContext()
        {
            // Copied from GetMenuId so that the Context value and the override stay equal.
            Context["MenuID"] = GetMenuId();
        }

        public override void InitializeQuery(Task task)
        {

        }

        /// <summary>
        /// Adds a CostPrice permission on top of the base limits. User id 1 gets it without a
        /// lookup; any other user gets the value stored under the key "1131610" of the limit data,
        /// where a null converts to false.
        /// </summary>
        protected override void BindLimit()
        {
            base.BindLimit();

            // Context["Limits"] is read only after base.BindLimit has run. If it is not an
            // IHashObject the cast throws, and if it is null the write to limit below throws.
            var limit = (IHashObject)Context["Limits"];

            if (SessionManager.GetLoginUser().UserId == 1)
            {
                Context["CostPrice"] = true;
            }
            else
            {
                int[] limits = new int[] { 1420510, 1420110, 1131610, 1421210 };
                var limitData = OperatorLimit.GetLimit(OperatorLimit.LimitKey.jurID, limits);
                Context["CostPrice"] = Convert.ToBoolean(limitData[1131610.ToString()]);
            }
            // The flag is kept in both the limit hash and Context, and the hash is then stored
            // back under Limits.
            limit["CostPrice"] = Context["CostPrice"];
            Context["Limits"] = limit;
        }

        protected override int GetMenuId()
        {
            return 2009;
        }
    }
}
