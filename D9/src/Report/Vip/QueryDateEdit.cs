/*
 * Prepares a date edit page: it puts a ShowRedFlag switch and a BeginDate/EndDate pair from the
 * page parameters into Context.
 */
using Galbenia.Web.Script;
using System;

namespace D9.Report.Vip
{
    public class QueryDateEdit : Page<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Replacing a null pageParams lets the GetValue reads below fall back to their
            // defaults.
            if (pageParams == null)
            {
                pageParams = new HashObject();
            }
            Context["ShowRedFlag"] = pageParams.GetValue<bool>("ShowRedFlag", false);
            Context["Obj"] = new HashObject
            {
                {"BeginDate", pageParams.GetValue<DateTime>("BeginDate", new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1))},
                {"EndDate", pageParams.GetValue<DateTime>("EndDate", DateTime.Now)}
            };
        }
    }
}
