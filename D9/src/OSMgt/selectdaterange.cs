/*
 * Gives the date-range picker a default range from fifteen days ago to the current server time,
 * stored under info.
 */
using System;
using System.Web;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;

namespace D9.OSMgt
{
    [NeedLogin]
    public class SelectDateRange : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            IHashObject data = new HashObject();
            data["BillStartDate"] = DateTime.Now.AddDays(-15);
            data["BillEndDate"] = DateTime.Now;
            Context["info"] = data;
        }
    }
}
