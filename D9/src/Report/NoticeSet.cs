/*
 * Notice management page. It binds the report filter with summary turned off into the view and
 * places a notice list pager in the context. It also exposes a web method that deletes notices by
 * id. DataSource returns null, so rows are listed only through the pager stored under "list".
 */
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.Common;
using D9.DAL;
using D9.Interface.Model;
using D9.Model;
using D9.Report;
using D9.SQLMapper;
using NPOI.HPSF;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Web;

namespace D9.Report
{
    public class NoticeSet : ReportParent
    {
        public override IPagerDataSource DataSource(string conString)
        {
            return null;
        }

        public override IHashObject GetSysPlan()
        {
            IHashObject queryParams = utils.ReportFilterDataBind();
            queryParams["Summary"] = 0;
            return queryParams;
        }

        public override void InitializeContext()
        {
            IHashObject queryParams = utils.ReportFilterDataBind();
            queryParams["Summary"] = 0;
            Context["DataSource"] = queryParams;
            // Passing true makes the pager's first query return an empty table, so the page opens
            // without loading notices.
            Context["list"] = new NoticeSetPagerPagerQueryPager(true);
        }

        public override void InitializeQuery(Task task)
        { }

        protected override int GetMenuId()
        { 
            return 3016;
        }

        [WebMethod]
        public IResultData DeleteNoticeInfo(string ids)
        {
            IResultData result = new ResultData();
            // ids is a comma-separated list that a SQL split function turns into rows. It is
            // passed as a single parameter rather than spliced into the SQL text.
            string sql = @"delete from SS_NoticeInfo where  NoticeID in (select typeid from  [dbo].[UF_OT_Split_Int](@NoticeID,',')) ";
            try
            {
                using (Task ts = new Task(SessionManager.ConnectionString))
                {
                    ts.AddParameter("@NoticeID", ids);
                    int rev = ts.ExecuteNonQuerySQL(sql);
                    if (rev > 0)
                    {
                        result.IsSuccess = true;
                        result.Msg = "公告删除成功！";
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is reported as a failure, with its message appended to the text.
                result.IsSuccess = false;
                result.Msg = "公告删除失败！" + ex.Message;
            }

            return result;
        }
       
    }
}
