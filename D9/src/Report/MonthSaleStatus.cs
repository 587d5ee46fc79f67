/*
 * Monthly sales report page for one goods item. It gathers goods, unit and partner details plus a
 * default month range into a context object. MonthSaleStatusDataSource runs the query from the
 * same page parameters.
 */
using D9.BLL;
using Galbenia.Web.Script;
using System.Data;

namespace D9.Report
{
    public class MonthSaleStatus : ReportParent
    {
        public override void InitializeContext()
        {
            var context = new HashObject();
            context["GoodsName"] = pageParams.GetValue<string>("GoodsName", string.Empty);
            context["Unit"] = pageParams.GetValue<string>("Unit1", string.Empty);           
            // BTypeID is kept as a string, matching the string parameter the data source sends to
            // the procedure.
            context["BTypeID"] = pageParams.GetValue<string>("BTypeID", string.Empty);
            context["BTypeName"] = pageParams.GetValue<string>("BTypeName", string.Empty);
            context["BeginMonth"] = new System.DateTime(System.DateTime.Now.Year, 1, 1);
            // Subtracting today's day number and adding one gives the first of the current month,
            // so 17 March becomes 1 March. The range starts at 1 January.
            context["EndMonth"] = System.DateTime.Today.AddDays(-System.DateTime.Today.Day + 1);
            Context["obj"] = context;
        }

        protected override int GetMenuId()
        {
            return 0;
        }

        public override IPagerDataSource DataSource(string conString)
        {
            return new MonthSaleStatusDataSource(pageParams);
        }
        public override void InitializeQuery(Galbenia.Task.Task task)
        {
        }

        public override IHashObject GetSysPlan()
        {
             return null;
        }
    }
}
