/*
 * Saves a notice from a web-method call by inserting a new SS_NoticeInfo row or updating an
 * existing one, and returns a result holding a success flag and a message.
 */
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.Common;
using D9.Interface.Model;
using D9.Model;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;

namespace D9.Report
{
    [NeedLogin]
    public class EditNotice : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }

        [WebMethod]
        public IResultData SaveNoticeInfo(IHashObject NoticeInfo)
        {
            IResultData result = new ResultData();
            // A missing NoticeID reads as 0, which keeps the insert statement; any positive value
            // switches to the update.
            int NoticeID = NoticeInfo.GetValue<int>("NoticeID",0);
            string sql = @"insert into SS_NoticeInfo (NoticeTitle,NoticeDate,NoticePublisher,NoticeUrl,NoticeDescription)
                               values(@NoticeTitle,@NoticeDate,@NoticePublisher,@NoticeUrl,@NoticeDescription)";
            if (NoticeID > 0)
            {
                // The update rewrites only title, URL and description, so the date and publisher
                // bound below take effect only on insert.
                sql = @"update SS_NoticeInfo set NoticeTitle=@NoticeTitle,NoticeUrl=@NoticeUrl,NoticeDescription=@NoticeDescription where NoticeID=@NoticeID";
            }

            try
            {
                using (Task ts = new Task(SessionManager.ConnectionString))
                {   
                    ts.AddParameter("@NoticeTitle", NoticeInfo.GetValue<string>("NoticeTitle", ""));
                    // Without a supplied date, today's short date string is stored; the publisher
                    // likewise falls back to the session user's ID.
                    ts.AddParameter("@NoticeDate", NoticeInfo.GetValue<string>("NoticeDate", System.DateTime.Now.ToShortDateString()));
                    ts.AddParameter("@NoticePublisher", NoticeInfo.GetValue<int>("NoticePublisherID", SessionManager.UserID));
                    ts.AddParameter("@NoticeUrl", NoticeInfo.GetValue<string>("NoticeUrl", ""));
                    // Bound as a string although read as an int above; the insert statement never
                    // uses it.
                    ts.AddParameter("@NoticeID", NoticeInfo.GetValue<string>("NoticeID", ""));
                    ts.AddParameter("@NoticeDescription", NoticeInfo.GetValue<string>("NoticeDescription", ""));
                    int rev = ts.ExecuteNonQuerySQL(sql);
                    // An update whose NoticeID matches no row affects nothing, leaving IsSuccess
                    // and Msg untouched.
                    if (rev > 0)
                    {
                        result.IsSuccess = true;
                        result.Msg = "公告保存成功！";
                    }
                }
            }
            catch (Exception ex)
            {
                // Connection and SQL errors are returned to the caller with the exception message
                // appended rather than rethrown.
                result.IsSuccess = false;
                result.Msg = "公告保存失败！（" + ex.Message + "）";
            }

            return result;
        }

    }
}
