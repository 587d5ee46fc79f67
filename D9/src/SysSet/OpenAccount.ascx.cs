/*
 * Shows and performs the opening of the accounts. GetInfo reads the open flag from D9ZtInfo and,
 * as a side effect, sets the IsOpen field that Initialize passes on, so it must run before IsOpen
 * is read. Open calls UP_SS_OpenAccount with the chosen start date inside a transaction and
 * reports the procedure's output message when it fails.
 */
using System;
using System.Data.SqlClient;
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.Interface.Model;
using D9.Model.SysSet;
using D9.BLL;
using StructureMap;

namespace D9.SysSet
{
    [NeedLogin]
    public class OpenAccount : Page
    {
        /// <summary>
        /// Written only by GetInfo; it stays false until that method runs.
        /// </summary>
        bool IsOpen;
        public override void Initialize()
        {
            base.Initialize();
            Context["info"] = GetInfo();
            Context["IsOpen"] = IsOpen;
            // Today's date with the time part cleared, offered as the default start date.
            Context["DefualtDate"]=DateTime.Now.Date;
        }

        public string GetInfo()
        {
            using (var task = new Task(SessionManager.ConnectionString))
            {  
                IHashObject o = task.SelectFirstRow("SELECT TOP 1 IsOpen FROM D9ZtInfo");
                // No row, or a false value, is treated as not yet opened.
                IsOpen = o != null && Convert.ToBoolean(o["IsOpen"]);
                if (o == null||!IsOpen)
                {
                    return "系统处于期初建账状态";
                }
                else
                {
                    // Style 120 cut to varchar(10) keeps only the yyyy-mm-dd part of StartDate
                    // from the period 1 row.
                    o = task.SelectFirstRow("SELECT Convert(varchar(10),StartDate,120) as StartDate FROM Ss_MonthProc WHERE Period = 1");
                    return "系统已经开账，开账日期为："+o["StartDate"].ToString();
                }
            }
        }

        [WebMethod]
        public IResultData Open(DateTime StartDate)
        {
            IResultData resultData = ObjectFactory.GetInstance<IResultData>();

            IHashObject info = new HashObject();

            using (var task = new Task(SessionManager.ConnectionString))
            {
                task.BeginTransaction();
                try
                {
                    IHashObject result = new HashObject();
                    string err = string.Empty;
                    task.AddOutputParameter("@returnValue", err);
                    task.AddParameter("@StartDate", StartDate);
                    int returnValue = task.ExecuteOutputParameterProcedureAndReturnValue("UP_SS_OpenAccount", out result);
                    // A non-zero return value marks failure: the procedure's @returnValue output
                    // becomes the message and the transaction is rolled back.
                    if (returnValue != 0)
                    {
                        resultData.IsSuccess = false;
                        resultData.CustomData = result["@returnValue"];
                        task.RollbackTransaction();
                    }



                    // The commit runs only while the task reports an open transaction, and only
                    // this branch sets IsSuccess to true.
                    if (task.HasBegunTransaction)
                    {
                        task.CommitTransaction();
                        resultData.IsSuccess = true;
                    }
                }
                catch (Exception e)
                {
                    // An exception becomes a failed result whose message is an error prefix
                    // followed by the exception text.
                    resultData.IsSuccess = false;
                    resultData.CustomData = "开账发生错误"+e.Message;
                }
            }
            return resultData;
        }
    }
}
