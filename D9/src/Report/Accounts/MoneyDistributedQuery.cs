/*
 * Sets up a report whose filter defaults come from utils.ReportFilterDataBind with Summary set to
 * 0. Its pager is placed in Context, while DataSource returns null.
 */
using Galbenia.Web.Script;
using Galbenia.Task;
using D9.Interface.Model;
using StructureMap;
using D9.BLL;

namespace D9.Report.Accounts
{
    public class MoneyDistributedQuery : ReportParent
    {
        protected override int GetMenuId()
        {
            return 3532;
        }

        public override void InitializeContext()
        {
            IHashObject condition = utils.ReportFilterDataBind();

            condition["Summary"] = 0;   //汇总  
            Context["DataSource"] = condition;
            Context["list"] = new ColumnExpandPagerPagerQueryPager(true);
        }

        public override IPagerDataSource DataSource(string conString)
        {
            return null ;
        }

        public override IHashObject GetSysPlan()
        { 
            IHashObject  condition = utils.ReportFilterDataBind();
            // GetSysPlan builds a fresh hash on each call, with the same Summary value that
            // InitializeContext uses.
            condition["Summary"] = 0; 
            return condition;
        }

        public override void InitializeQuery(Task task)
        {
        }
    }
}
