/*
 * Backs a stock adjustment report page for warehouse locations and goods properties. IniForm fills
 * Context from system config and the incoming pageParams, choosing button and caption text and
 * whether the page was opened from a bill window (ClickFlag). DataSource returns a
 * GridSpPagerSource built from pageParams and three delegates: a ClickFlag test, a paged row query
 * and a total-quantity query over the same filters. GetSysPlan supplies default filter values, and
 * BindLimit sets AdjustWhsPtLimit after the base limit binding. The two web methods create a BLL
 * object per call and return its result.
 */
using Galbenia;
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.Bill;
using D9.Common;
using D9.Model;
using System;
using System.Data;
using System.Linq;
using System.Web;
using StructureMap;
using D9.Interface.Model;

namespace D9.Report.Stock
{
    [NeedLogin]
    public class AdjustWhsPt : ReportParent
    {
        /// <summary>
        /// All context setup is done in IniForm.
        /// </summary>
        public override void InitializeContext()
        {
            IniForm();
        }

        private void IniForm()
        {
            // Captions for the two property columns come from config, with the quoted text as the
            // default when no value is set.
            Context["Ppt1Caption"] = D9.BLL.SysSet.ConfigData.GeteValue(ConfigKey.Ppt1Caption, "属性一");
            Context["Ppt2Caption"] = D9.BLL.SysSet.ConfigData.GeteValue(ConfigKey.Ppt2Caption, "属性二");
            // PropertyM and HasWhsPt are read as integers, and only exactly 1 counts as on, so 0,
            // 2 or an unset value all give false.
            Context["PropertyM"] = D9.BLL.SysSet.ConfigData.GeteValue(ConfigKey.PropertyM, 0) == 1;
            Context["HasWhsPt"] = D9.BLL.SysSet.ConfigData.GeteValue(ConfigKey.HasWhsPt, 0) == 1;

            // Chooses button and caption text from the two switches. Both at 1 gives the combined
            // text. The middle branches need one switch at exactly 1 and the other at exactly 0.
            // Any other pair, such as both 0 or one of them at 2, falls to the else branch, which
            // uses the same combined text.
            if (D9.BLL.SysSet.ConfigData.GeteValue(ConfigKey.PropertyM, 0) == 1 && D9.BLL.SysSet.ConfigData.GeteValue(ConfigKey.HasWhsPt, 0) == 1)
            {
                Context["ButtonText"] = "属性货位调整";
                Context["CaptionText"] = "货位及属性调整";
            }
            else if (D9.BLL.SysSet.ConfigData.GeteValue(ConfigKey.PropertyM, 0) == 1 && D9.BLL.SysSet.ConfigData.GeteValue(ConfigKey.HasWhsPt, 0) == 0)
            {
                Context["ButtonText"] = "属性调整";
                Context["CaptionText"] = "属性库存调整";
            }
            else if (D9.BLL.SysSet.ConfigData.GeteValue(ConfigKey.PropertyM, 0) == 0 && D9.BLL.SysSet.ConfigData.GeteValue(ConfigKey.HasWhsPt, 0) == 1)
            {
                Context["ButtonText"] = "货位调整";
                Context["CaptionText"] = "货位库存调整";
            }
            else
            {
                Context["ButtonText"] = "属性货位调整";
                Context["CaptionText"] = "货位及属性调整";
            }

            //从系统单据窗口跳转进入
            if (pageParams.ContainsKey("ClickFlag"))
            {
                // Opened from a bill window: the warehouse comes from the caller, QueryFlag is
                // false and the grid gets the full client width.
                Context["ClickFlag"] = true;
                Context["WhsID"] = pageParams.GetValue<int>("WhsID", 0);
                Context["WhsName"] = pageParams.GetValue<string>("WhsName", string.Empty);
                Context["QueryFlag"] = false;
                Context["GridWidth"] = Context.GetClientWidth(1000);
                // A Caption page parameter overrides the caption chosen from config, and falls
                // back to it when absent.
                Context["CaptionText"] = pageParams.GetValue<string>("Caption", Context["CaptionText"].ToString());
                return;
            }
            else
            {
                Context["ClickFlag"] = false;
                Context["WhsID"] = pageParams.GetValue<int>("WhsID", 0);
                Context["WhsName"] = pageParams.GetValue<string>("WhsName", string.Empty);
                Context["QueryFlag"] = true;
                // The width is 266 less than in the bill-window case: if GetClientWidth gives
                // 1000, the grid is 734.
                Context["GridWidth"] = Context.GetClientWidth(1000) - 266;
            }
        }

        /// <summary>
        /// 确定操作类型
        /// </summary>
        /// <param name="pageParam"></param>
        /// <returns></returns>
        [WebMethod, NeedSyncProxy]
        public IHashObject ExactPTtype(IHashObject pageParam)
        {
            // A fresh BillParentBLL handles each call, and its result is returned unchanged.
            BillParentBLL billblll = new BillParentBLL();
            return billblll.ExactPTtype(pageParam);
        }

        public override IPagerDataSource DataSource(string conString)
        {

            // The first delegate reports whether the request carries ClickFlag. The second runs
            // the paged UP_PD_AdjustWhsPt query. The third runs UP_PD_AdjustWhsPtSum with the same
            // filters but without paging or ordering.
            return new GridSpPagerSource(pageParams, (re, task) =>
            {
                return re.ContainsKey("ClickFlag");
            }, (re, task) =>
            {
                var result = ObjectFactory.GetInstance<IResultData>();
                // Paging defaults to page 1 of 15 rows when the request omits these values.
                task.AddParameter("@pageNo", re.GetValue<int>("PageNo", 1));
                task.AddParameter("@pageSize", re.GetValue<int>("PageSize", 15));
                task.AddParameter("@WhsID", re.GetValue<int>("WhsID", 0));
                task.AddParameter("@WshPtID", re.GetValue<string>("WhsPtID", string.Empty));
                // An empty or missing GoodsTypeID becomes "0" and then 0. Otherwise the string is
                // converted, so "12" gives 12, while a non-numeric value such as "abc" makes
                // Convert.ToInt64 throw.
                task.AddParameter("@GoodsTypeID", Convert.ToInt64((string.IsNullOrEmpty(re.GetValue<string>("GoodsTypeID", string.Empty)) ? "0" : re.GetValue<string>("GoodsTypeID"))));
                task.AddParameter("@GoodsNO", re.GetValue<string>("GoodsNO", string.Empty));
                // Each text filter has a paired Match flag. GoodsNOMatch defaults to 1 and every
                // other flag defaults to 0, the same values GetSysPlan sets.
                task.AddParameter("@GoodsNOMatch", re.GetValue<int>("GoodsNOMatch", 1));
                task.AddParameter("@GoodsName", re.GetValue<string>("GoodsName", string.Empty));
                task.AddParameter("@GoodsNameMatch", re.GetValue<int>("GoodsNameMatch", 0));
                task.AddParameter("@Spec", re.GetValue<string>("Spec", string.Empty));
                task.AddParameter("@SpecMatch", re.GetValue<int>("SpecMatch", 0));
                task.AddParameter("@Model", re.GetValue<string>("Model", string.Empty));
                task.AddParameter("@ModelMatch", re.GetValue<int>("ModelMatch", 0));
                task.AddParameter("@Place", re.GetValue<string>("Place", string.Empty));
                task.AddParameter("@PlaceMatch", re.GetValue<int>("PlaceMatch", 0));
                task.AddParameter("@AbbName", re.GetValue<string>("AbbName", string.Empty));
                task.AddParameter("@AbbNameMatch", re.GetValue<int>("AbbNameMatch", 0));
                task.AddParameter("@Brand", re.GetValue<string>("Brand", string.Empty));
                task.AddParameter("@BrandMatch", re.GetValue<int>("BrandMatch", 0));
                task.AddParameter("@BarCode", re.GetValue<string>("BarCode", string.Empty));
                task.AddParameter("@BarCodeMatch", re.GetValue<int>("BarCodeMatch", 0));
                task.AddParameter("@Ppt1", re.GetValue<string>("Ppt1", string.Empty));
                task.AddParameter("@Ppt1Match", re.GetValue<int>("Ppt1Match", 0));
                task.AddParameter("@Ppt2", re.GetValue<string>("Ppt2", string.Empty));
                task.AddParameter("@Ppt2Match", re.GetValue<int>("Ppt2Match", 0));
                task.AddParameter("@NegativeFlag", re.GetValue<int>("NegativeFlag", 0));
                task.AddParameter("@ZeroFlag", re.GetValue<int>("ZeroFlag", 0));
                task.AddParameter("@Stt", re.GetValue<int>("Stt", 0));
                // The ordering keys are read in lower case (orderType1, orderSeq1), the same keys
                // that GetSysPlan fills.
                task.AddParameter("@OrderType1", re.GetValue<int>("orderType1", 0));
                task.AddParameter("@OrderSeq1", re.GetValue<int>("orderSeq1", 0));
                // ClickFlag is sent as 1 whenever the key is present, whatever its value, and as 0
                // otherwise.
                task.AddParameter("@ClickFlag", (re.ContainsKey("ClickFlag") ? 1 : 0));
                result.Data = task.ExecuteProcedure("UP_PD_AdjustWhsPt");
                return result;
            }, (re, task) =>
            {
                IHashObject obj = new HashObject();
                // These are the same filters as the paged query, minus paging and ordering, so
                // both procedures receive one filter set.
                task.AddParameter("@WhsID", re.GetValue<int>("WhsID", 0));
                task.AddParameter("@WshPtID", re.GetValue<string>("WhsPtID", string.Empty));
                task.AddParameter("@GoodsTypeID", Convert.ToInt64((string.IsNullOrEmpty(re.GetValue<string>("GoodsTypeID", string.Empty)) ? "0" : re.GetValue<string>("GoodsTypeID"))));
                task.AddParameter("@GoodsNO", re.GetValue<string>("GoodsNO", string.Empty));
                task.AddParameter("@GoodsNOMatch", re.GetValue<int>("GoodsNOMatch", 1));
                task.AddParameter("@GoodsName", re.GetValue<string>("GoodsName", string.Empty));
                task.AddParameter("@GoodsNameMatch", re.GetValue<int>("GoodsNameMatch", 0));
                task.AddParameter("@Spec", re.GetValue<string>("Spec", string.Empty));
                task.AddParameter("@SpecMatch", re.GetValue<int>("SpecMatch", 0));
                task.AddParameter("@Model", re.GetValue<string>("Model", string.Empty));
                task.AddParameter("@ModelMatch", re.GetValue<int>("ModelMatch", 0));
                task.AddParameter("@Place", re.GetValue<string>("Place", string.Empty));
                task.AddParameter("@PlaceMatch", re.GetValue<int>("PlaceMatch", 0));
                task.AddParameter("@AbbName", re.GetValue<string>("AbbName", string.Empty));
                task.AddParameter("@AbbNameMatch", re.GetValue<int>("AbbNameMatch", 0));
                task.AddParameter("@Brand", re.GetValue<string>("Brand", string.Empty));
                task.AddParameter("@BrandMatch", re.GetValue<int>("BrandMatch", 0));
                task.AddParameter("@BarCode", re.GetValue<string>("BarCode", string.Empty));
                task.AddParameter("@BarCodeMatch", re.GetValue<int>("BarCodeMatch", 0));
                task.AddParameter("@Ppt1", re.GetValue<string>("Ppt1", string.Empty));
                task.AddParameter("@Ppt1Match", re.GetValue<int>("Ppt1Match", 0));
                task.AddParameter("@Ppt2", re.GetValue<string>("Ppt2", string.Empty));
                task.AddParameter("@Ppt2Match", re.GetValue<int>("Ppt2Match", 0));
                task.AddParameter("@NegativeFlag", re.GetValue<int>("NegativeFlag", 0));
                task.AddParameter("@ZeroFlag", re.GetValue<int>("ZeroFlag", 0));
                task.AddParameter("@Stt", re.GetValue<int>("Stt", 0));
                task.AddParameter("@ClickFlag", (re.ContainsKey("ClickFlag") ? 1 : 0));

                DataTable dt = task.ExecuteProcedure("UP_PD_AdjustWhsPtSum");
                // Only Qty from the first result row is returned; an empty result table makes
                // Rows[0] throw.
                obj["Qty"] = dt.Rows[0]["Qty"];
                return obj;
            });
        }

        /// <summary>
        /// Left empty because all query parameters are added inside the DataSource delegates.
        /// </summary>
        public override void InitializeQuery(Task task)
        {

        }

        protected override int GetMenuId()
        {
            return 2008;
        }
        protected override void BindLimit()
        {
            // The base limit binding runs before the page-specific flag is set.
            base.BindLimit();
            // User ID 1 gets the adjustment limit without LimitObj being consulted.
            if (D9.BLL.SessionManager.GetLoginUser().UserId == 1)
            {
                Context["AdjustWhsPtLimit"] = true;
                return;
            }
            // For any other user the flag is true only when LimitObj holds the key "1430410". The
            // loop keeps scanning after a match but never sets the flag back to false.
            var k = ((IHashObject)Context["LimitObj"]).Keys.ToArray();
            Context["AdjustWhsPtLimit"] = false;
            foreach (var item in k)
            {
                if (item == "1430410")
                {
                    Context["AdjustWhsPtLimit"] = true;
                }
            }
        }

        public override IHashObject GetSysPlan()
        {
            // The default plan leaves WhsID and GoodsTypeID null, sets GoodsNOMatch to 1 and the
            // other match flags to 0, and uses ordering type 0 with sequence 1.
            IHashObject tmpObj = new HashObject();
            tmpObj["WhsID"] = null;
            tmpObj["GoodsTypeID"] = null;
            tmpObj["GoodsNOMatch"] = 1;
            tmpObj["GoodsNameMatch"] = 0;
            tmpObj["SpecMatch"] = 0;
            tmpObj["ModelMatch"] = 0;
            tmpObj["PlaceMatch"] = 0;
            tmpObj["AbbNameMatch"] = 0;
            tmpObj["BrandMatch"] = 0;
            tmpObj["BarCodeMatch"] = 0;
            tmpObj["Ppt1Match"] = 0;
            tmpObj["Ppt2Match"] = 0;
            tmpObj["orderType1"] = 0;
            tmpObj["orderSeq1"] = 1;
            //从系统单据窗口跳转进入
            if (pageParams.ContainsKey("ClickFlag"))
            {
                // Bill-window entry pre-fills the plan with the caller's warehouse, the same
                // values IniForm puts in Context.
                tmpObj["ClickFlag"] = true;
                tmpObj["WhsID"] = pageParams.GetValue<int>("WhsID", 0);
                tmpObj["WhsName"] = pageParams.GetValue<string>("WhsName", string.Empty);
            }
            return tmpObj;
        }

        [WebMethod, NeedSyncProxy]
        public bool GetGoodsBath(int goodsID)
        {
           // A new AdjustWhsPtBLL is created per call; the goods ID is passed through and its bool
           // is returned.
           return new AdjustWhsPtBLL().GetGoodsBath(goodsID);  
        }
    }
}
