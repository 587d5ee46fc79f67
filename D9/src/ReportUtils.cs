/*
 * Helpers for report and bill pages that share no state: one pushes session number-format settings
 * into a script context, one supplies a default filter date range, one serializes button captions
 * into an array string, and one decides whether a bill may be saved under the trial limit.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.Common;
using D9.DAL.Bill;

namespace D9
{
    public class ReportUtils
    {
        /// <summary>
        /// 默认设置
        /// </summary>
        public void DefaultSetttings(ScriptContext Context)
        {
            // Digit counts and zero-fill flags come from the user's session, while LabelStyle
            // comes from the global D9Settings.
            var settings = D9DitSettingsSession.GetDitSessionValue();

            var dit = new Dictionary<string, object>();            
            dit.Add("LabelStyle", D9Settings.LabelStyle);            
            dit.Add("PriceDit", settings.PriceDit);
            dit.Add("QtyDit", settings.QtyDit);
            dit.Add("TotalDit", settings.TotalDit);
            dit.Add("DiscountDit", settings.DiscountDit);
            dit.Add("TaxRateDit", settings.TaxRateDit);
            dit.Add("IsPriceZeroFill", settings.IsPriceZeroFill);
            dit.Add("IsQtyZeroFill", settings.IsQtyZeroFill);
            dit.Add("IsTotalZeroFill", settings.IsTotalZeroFill);
            dit.Add("IsDiscountZeroFill", settings.IsDiscountZeroFill);
            dit.Add("IsTaxRateZeroFill", settings.IsTaxRateZeroFill);
            // Reports start unfiltered, and TextMath carries the option text for the match mode,
            // with 0 meaning contains and 1 meaning equals.
            dit.Add("FilterReport", false);
            dit.Add("TextMath", "0=包含,1=等于");

            // Existing context keys are overwritten.
            foreach (var item in dit)
            {
                Context[item.Key] = item.Value;
            }
        }

        /// <summary>
        /// 筛选的日期动态赋值
        /// </summary>
        public Galbenia.Web.Script.IHashObject ReportFilterDataBind()
        {
            IHashObject dataSource = new HashObject();
            // For example, on the 17th the range covers the 1st through today.
            dataSource["BillStartDate"] = StringHelper.DateToString(new DateTime(DateTime.Now.Year,DateTime.Now.Month,1));
            dataSource["BillEndDate"] = StringHelper.DateToString(DateTime.Now);
            return dataSource;
        }

        #region CreateButtonColumn 创建按钮column
        /// <summary>
        /// 创建按钮column
        /// </summary>
        /// <param name="buttonText">按钮文字</param>
        /// <returns></returns>
        public static string CreateButtonColumn(IHashObject buttonText)
        {
            string fieldFormat = "<font color=\"white\" title=\"{0}\">{0}</font>";
            StringBuilder sb = new StringBuilder();
            int i = 1;
            // Input keys are ignored: each value becomes a one-key object keyed by its 1-based
            // position, so two captions give two objects keyed 1 and 2, and empty input gives [].
            foreach (var item in buttonText)
            {
                IHashObject ho = new HashObject();
                ho[i.ToString()] = string.Format(fieldFormat, item.Value);
                sb.Append(sb.Length > 0 ? "," : string.Empty);
                sb.Append(JavaScriptSerializer.SerializeInternal(ho));
                i = i + 1;
            }

            sb.Insert(0, "[");
            sb.Insert(sb.Length, "]");

            return sb.ToString();
        }
        #endregion

        /// <summary>
        /// 试用版限制200个单据
        /// </summary>
        /// <returns>是否允许保存</returns>
        public static bool IfTrialVersion()
        {
            int count = 0;
            bool ifTrial = false;
            // The bill count comes from the current account's database and the trial flag from the
            // d9master database, each through its own Task that is disposed after use.
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                BillPostDAL billDAL = new BillPostDAL();
                billDAL.Db = task;
                count = billDAL.GetBillCount();
            }

            using (Task task = new Task(LoadDataAccess.GetConnection("d9master")))
            {
                ifTrial = new BillPostDAL().IfTrialVersion(SessionManager.ZTName, task);
            }

            // Saving is refused only for a trial account with at least 200 bills: one with 199
            // still passes, and non-trial accounts are never limited.
            if (ifTrial && count >= 200)
            {
                return false;
            }

            return true;
        }
    }
}
