/*
 * Report page for price history. It puts display settings and the partner and goods ids into the
 * view context, and leaves the query to HistoryPageDataSource, which it builds from the same page
 * parameters. The Tag parameter picks both the discount setting and the label here, and the
 * procedure that runs in the data source.
 */
using D9.BLL;
using Galbenia.Web.Script;
using Galbenia.Task;
using System.Web;

namespace D9.Report
{
    public class HistoryPrice : ReportParent
    {
        public override void InitializeContext()
        {
            Context["UseTax"] = 0;

            BindDiscount();
        }

        /// <summary>
        /// Sale values are the default. Tag 1 switches both the discount config key and the label
        /// to their buy versions.
        /// </summary>
        private void BindDiscount()
        {
            Model.ConfigKey configKey = Model.ConfigKey.UseSaleDiscount;
            string fieldName = "历史售价";
            if (pageParams.GetValue<int>("Tag", 0) == 1)
            {
                configKey = Model.ConfigKey.UseBuyDiscount;
                fieldName = "历史进价";
            }

            Context["UseDiscount"] = D9.BLL.SysSet.ConfigData.GeteValue(configKey, null);
            Context["BtypeName"] = pageParams.GetValue<string>("BtypeName", "");
            Context["BtypeID"] = pageParams.GetValue<int>("BtypeID", 0);
            Context["GoodsID"] = pageParams.GetValue<int>("GoodsID", 0);

            Context["TypeName"] = fieldName;
            // The title joins the chosen label with the partner name in full-width parentheses.
            Context["TilteName"] = string.Format("{0}（{1}）", fieldName, Context["BtypeName"]);
        }

        protected override int GetMenuId()
        {
            return 0;
        }

        public override IPagerDataSource DataSource(string conString)
        {
            return new HistoryPageDataSource(conString, pageParams);
        }
        public override void InitializeQuery(Task task)
        {
        }

        public override IHashObject GetSysPlan()
        {
            return null;
        }
    }
}
