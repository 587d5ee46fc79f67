/*
 * Serial-number stock report page. InitializeContext puts configured property captions, flags, a
 * column width and an operator limit into Context. DataSource builds a paged grid source that
 * turns request parameters into arguments for the stored procedure UP_PD_SeriesNumStockQuery, and
 * GetSysPlan supplies the default match modes. Whether the page parameters contain the ClickFlag
 * key decides both the context values and the data source's check. The class requires login
 * through its attribute.
 */
using Galbenia.Task;
using D9.BLL.SysSet;
using Galbenia.Web.Script;
using D9.BLL;
using Galbenia.Web;
using System.Data;
using D9.Model;
using StructureMap;
using D9.Interface.Model;
using D9.BLL.Login;

namespace D9.Report.Stock
{
    /// <summary>
    /// 序列号库存表
    /// </summary>
    [Galbenia.Web.Script.NeedLogin()]
    public class SeriesNumStockQuery : ReportParent
    {
        /// <summary>
        /// The second argument of each GeteValue call is the fallback used when the setting has no
        /// value: the given Chinese captions, or 0 for the numeric settings.
        /// </summary>
        public override void InitializeContext()
        {
            Context["Ppt1Caption"] = ConfigData.GeteValue<string>(ConfigKey.Ppt1Caption, "属性一");
            Context["Ppt2Caption"] = ConfigData.GeteValue<string>(ConfigKey.Ppt2Caption, "属性二");
            Context["PropertyM"] = ConfigData.GeteValue<int>(ConfigKey.PropertyM, 0);
            Context["HasWhsPt"] = ConfigData.GeteValue<int>(ConfigKey.HasWhsPt, 0);
            // A page opened with ClickFlag hides the query panel and widens the default column
            // width from 80 to 110.
            Context["IsShowQuery"] = !pageParams.ContainsKey("ClickFlag");
            Context["DefaultColWidth"] = !pageParams.ContainsKey("ClickFlag") ? 80 : 110;


            // The operator's permission, looked up through OperatorLimit, is exposed to the page
            // as SeriesNumStalkLimit.
            Context["SeriesNumStalkLimit"] = OperatorLimit.GetLimit(1421310);
        }

		public override Galbenia.Web.Script.IPagerDataSource DataSource(string conString)
		{
            // The check handed to GridSpPagerSource is true only when the request carries
            // ClickFlag, the same key that hides the query panel in InitializeContext.
            return new GridSpPagerSource(pageParams, new ContinueFirstCheck((IHashObject param, DbHelper task) =>
            {
                return param.ContainsKey("ClickFlag");
            }), (IHashObject param, DbHelper task) =>
            {
                // Each filter falls back to a neutral value when absent: 0 for match modes and
                // IDs, empty strings for text and dates, and page 1 with 15 rows. The operator
                // always comes from the session, never from the request.
                IResultData result = ObjectFactory.GetInstance<IResultData>();

                task.AddParameter("@PageNo", param.GetValue<int>("PageNo", 1));
                task.AddParameter("@PageSize", param.GetValue<int>("PageSize", 15));
                task.AddParameter("@WhsID", param.GetValue<string>("WhsID", ""));
                task.AddParameter("@WhsPtNameMatch", param.GetValue<int>("WhsPtNameMatch", 0));
                task.AddParameter("@WhsPtName", param.GetValue<string>("WhsPtName", ""));
                task.AddParameter("@GoodsTypeID", param.GetValue<int>("GoodsTypeID", 0));
                task.AddParameter("@GoodsNoMatch", param.GetValue<int>("GoodsNoMatch", 0));
                task.AddParameter("@GoodsNo", param.GetValue<string>("GoodsNo", ""));
                task.AddParameter("@GoodsNameMatch", param.GetValue<int>("GoodsNameMatch", 0));
                task.AddParameter("@GoodsName", param.GetValue<string>("GoodsName", ""));
                task.AddParameter("@SeriesNumMatch", param.GetValue<int>("SeriesNumMatch", 0));
                task.AddParameter("@SeriesNum", param.GetValue<string>("SeriesNum", ""));
                task.AddParameter("@SeriesNumNote", param.GetValue<string>("SeriesNumNote", ""));
                task.AddParameter("@OperatorID", SessionManager.UserID);
                // GoodsID is passed exactly as stored in the request, without type conversion, and
                // becomes 0 only when the key is missing.
                task.AddParameter("@GoodsID", param.ContainsKey("GoodsID") ? param["GoodsID"] : 0);
                task.AddParameter("@Spec", param.GetValue<string>("Spec", string.Empty));
                task.AddParameter("@SpecMatch", param.GetValue<int>("SpecMatch", 0));
                task.AddParameter("@SpecSum", param.GetValue<int>("SpecSum", 0));

                task.AddParameter("@Model", param.GetValue<string>("Model", string.Empty));
                task.AddParameter("@ModelMatch", param.GetValue<int>("ModelMatch", 0));
                task.AddParameter("@ModelSum", param.GetValue<int>("ModelSum", 0));

                task.AddParameter("@AbbName", param.GetValue<string>("AbbName", string.Empty));
                task.AddParameter("@AbbNameMatch", param.GetValue<int>("AbbNameMatch", 0));

                task.AddParameter("@Brand", param.GetValue<string>("Brand", string.Empty));
                task.AddParameter("@BrandMatch", param.GetValue<int>("BrandMatch", 0));

                task.AddParameter("@BarCode", param.GetValue<string>("BarCode", string.Empty));
                task.AddParameter("@BarCodeMatch", param.GetValue<int>("BarCodeMatch", 0));

                task.AddParameter("@BatchNo", param.GetValue<string>("BatchNo", string.Empty));
                task.AddParameter("@BatchNoMatch", param.GetValue<int>("BatchNoMatch", 0));

                // The date bounds are passed as raw strings without being parsed here, and are
                // empty when not supplied.
                task.AddParameter("@ProductDateStart", param.GetValue<string>("ProductDateStart", string.Empty)); //生产日期起始值
                task.AddParameter("@ProductDateEnd", param.GetValue<string>("ProductDateEnd", string.Empty));  //生产日期截至值


			   task.AddParameter("@EndDateStart", param.GetValue<string>("EndDateStart", string.Empty)); //有效日期起始值
			   task.AddParameter("@EndDateEnd", param.GetValue<string>("EndDateEnd", string.Empty));  //有效日期截至值
			   task.AddParameter("@NearDateStart", param.GetValue<string>("NearDateStart", string.Empty)); //临期日期起始值
			   task.AddParameter("@NearDateEnd", param.GetValue<string>("NearDateEnd", string.Empty));  //临期日期截至值

                // The procedure's table is returned unchanged as the page data.
                var data = task.ExecuteProcedure("UP_PD_SeriesNumStockQuery");

                result.Data = data;
                return result;
            });
		}

        /// <summary>
        /// In the default plan, goods-number matching uses mode 1, while position name, goods name
        /// and serial number matching use mode 0.
        /// </summary>
        public override Galbenia.Web.Script.IHashObject GetSysPlan()
        {
            var plan = new HashObject();
            plan["GoodsNoMatch"] = 1;
            plan["WhsPtNameMatch"] = 0;
            plan["GoodsNameMatch"] = 0;
            plan["SeriesNumMatch"] = 0;

            return plan;
        }

		public override void InitializeQuery(Task task) { }
        protected override int GetMenuId()
        {
            return 2025;
        }
    }
}
