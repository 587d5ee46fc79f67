/*
 * Supplies the option list for a detail-type selector. It holds four id=label pairs by default, or
 * three other pairs when the page parameter Type is RS.
 */
using System;
using Galbenia.Web.Script;

namespace D9.Report.Accounts
{
    public class SelectDetailType : Page
    {
        public override void Initialize()
        {
            base.Initialize();

             string itemsList = "1=应收发生明细,2=应付发生明细,3=预收发生明细,4=预付发生明细";

            if (this.pageParams != null && this.pageParams.ContainsKey("Type") && pageParams["Type"].ToString() == "RS")
            {
                itemsList = "1=现金回款明细,2=银行回款明细,3=担保交易回款明细";
            }

            Context["ItemsList"] = itemsList;
        }
    }
}
