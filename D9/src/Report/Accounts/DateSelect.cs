/*
 * Sets the page's Date context value to exactly one day before the current moment, time included.
 */
using System;
using Galbenia.Web.Script;
using Galbenia.Task;


namespace D9.Report.Accounts
{
    public class DateSelect : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            base.Context["Date"]=System.DateTime.Now.AddDays(-1);
        }
    }
}
