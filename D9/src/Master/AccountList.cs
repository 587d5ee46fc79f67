/*
 * Backs the master console's account list. Initialize finds which filter flag is in the page
 * parameters, turns it into a tab index and title, and puts a DataInfoAll pager over those
 * parameters into Context along with the size and session values the page script uses. Each web
 * method passes a D9AccountModel to a new AccountManageBLL and returns its IResultData. Stop and
 * start share Start_StopAccount and differ only in the Deleted value they set first.
 * BaseMasterPage redirects to the login page first when no master is signed in.
 */
using System;
using Galbenia.Web.Ajax;
using D9.BLL.Master;
using Galbenia.Web.Script;
using D9.Common;
using D9.Model.D9Master;
using D9.Interface.Model;
using System.Data;
using D9.Model;
using D9.BLL.Login;

namespace D9.Master
{
    [MasterNeedLogin]
    public class AccountList : BaseMasterPage<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();

            string _ParamName = pageParams.GetValue<string>("paramname", string.Empty);
            string _Title = "";
            // The first key that matches wins, in the order below, so a request with both
            // formaluser and stopuser gets index 1. With none of these keys, index stays 0 and the
            // title stays empty.
            int index = 0;
            if (pageParams.ContainsKey("formaluser"))
            {
                _Title = "正式";
                index = 1;
            }
            else if (pageParams.ContainsKey("tryuser"))
            {
                index = 2;
                _Title = "试用";
            }
            else if (pageParams.ContainsKey("expireuser7"))
            {
                index = 3;
                _Title = "近7天到期";
            }
            else if (pageParams.ContainsKey("expireuser15"))
            {
                index = 4;
                _Title = "近15天到期";
            }
            else if (pageParams.ContainsKey("notloginuser7"))
            {
                index = 5;
                _Title = "近7天未登录";
            }
            else if (pageParams.ContainsKey("stopuser"))
            {
                index = 6;
                _Title = "已停用";
            }
            Context["selectedindex"] = index;           
            Context["title"] = _Title;
            Context["accountlist"] = new DataInfoAll(pageParams);
            Context["DefaultWidth"] = Context.GetClientWidth(1100);
            Context["DefaultHeight"] = Context.GetClientHeight(700);

            Context["IsMaster"] = MasterSessionManager.IsMaster;
            // && short-circuits, so the IsMultiServer app setting is read only for a master
            // session. When it is read, it must exist and parse as an integer, and any value above
            // 0 counts as multi-server.
            Context["IsMultiServer"] = MasterSessionManager.IsMaster && Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["IsMultiServer"].ToString()) > 0;

            AddClientContext("UserName", MasterSessionManager.GetMasterUser.UserCode, true);
            AddClientContext("MasterID", MasterSessionManager.GetDealerID, true);
        }

        /// <summary>
        /// Reads the sizes the Ajax layer reports in the X-GalbeniaAjax header and raises
        /// defaultWidth to the client width when the window is wide. Example:
        /// "WindowWidth=1280,ClientWidth=1200" with a default of 1100 gives 1200; with
        /// WindowWidth=1000 the 1100 is kept.
        /// </summary>
        private int GetClientWidth(int defaultWidth)
        {
            int windowWidth = 0;
            int clientWidth = 0;
            int foundParamCount = 0;
            string[] values = HttpContext.Request.Headers.GetValues("X-GalbeniaAjax");
            if (values != null && values.Length != 0)
            {
                values = values[0].Split(',');
            }
            if (values != null)
            {
                for (int i = values.Length - 1; i >= 0; i--)
                {
                    string text = values[i].Trim();
                    if (text.StartsWith("WindowWidth=") || text.StartsWith("ClientWidth="))
                    {
                        bool isWindowWidth = text.StartsWith("WindowWidth=");
                        int width;
                        // Both prefixes are 12 characters long, so Substring(12) leaves the
                        // number. Values that are not numeric or fall outside 101..10239 are
                        // skipped and are not counted.
                        if (int.TryParse(text.Substring(12), out width) && width > 100 && width < 10240)
                        {
                            if (isWindowWidth)
                            {
                                windowWidth = width;
                            }
                            else
                            {
                                clientWidth = width;
                            }

                            foundParamCount++;
                        }

                        // Stops after two valid widths have been read; a repeated key also counts
                        // toward the two.
                        if (foundParamCount == 2)
                            break;
                    }
                }

                // The client width applies only when the window is wider than 1024, and it can
                // raise the default but never lower it.
                if (windowWidth > 1024 && clientWidth > 0)
                {
                    defaultWidth = defaultWidth > clientWidth ? defaultWidth : clientWidth;
                }
            }

            return defaultWidth;
        }
        [WebMethod]
        public IResultData doStopAccount(D9AccountModel model)
        {
           
            IResultData _result = new ResultData();
            // Setting Deleted to 1 is the only difference from doStartAccount, which sends 0 to
            // the same Start_StopAccount call.
            model.Deleted = 1;
            _result = new AccountManageBLL().Start_StopAccount(model);
            return _result;
        }
        [WebMethod]
        public IResultData doStartAccount(D9AccountModel model)
        {
      
            IResultData _result = new ResultData();
            model.Deleted = 0;
            _result = new AccountManageBLL().Start_StopAccount(model);
            return _result;
        }
        [WebMethod]
        public IResultData doDeleteAccount(D9AccountModel model)
        {
            IResultData _result = new ResultData();
            _result = new AccountManageBLL().DeleteAccount(model);
            return _result;
        }
        [WebMethod]
        public IResultData setVerificationCode(D9AccountModel model)
        {
            IResultData _result = new ResultData();
            _result = new AccountManageBLL().setVerificationCode(model);
            return _result;
        }
        [WebMethod]
        public IResultData doOperatConcurrent(D9AccountModel model)
        {
            IResultData _result = new ResultData();
            _result = new AccountManageBLL().doOperatConcurrent(model);
            return _result;
        }
        [WebMethod]
        public IResultData doOperatOnlineUserCheck(D9AccountModel model)
        {
            IResultData _result = new ResultData();
            _result = new AccountManageBLL().doOperatOnlineUserCheck(model);
            return _result;
        }
        [WebMethod]
        public IResultData doClareAdminPWD(D9AccountModel model)
        {
            IResultData _result = new ResultData();
            // Unlike Initialize, this reads the IsMultiServer setting for every caller, so the
            // setting must be present and an integer here.
            _result = new AccountManageBLL().doClareAdminPWD(model,(Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["IsMultiServer"].ToString())));
            return _result;
        }
    }
}
