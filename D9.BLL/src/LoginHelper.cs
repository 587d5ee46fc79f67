/*
 * Logs operators into an account set and provides lookups against the master database. Login finds
 * the account in the master database, then switches to that account's own database. There it
 * checks status, operator, password, lock, user count and expiry. It then fills the shared user
 * object and stores it in the session. doBindWeChatUser runs Login before recording a binding.
 * Each lookup opens its own Task on either the master connection string or the account's
 * connection string.
 */
using System;
using Galbenia.Task;
using Galbenia.Web.Script;
using GarveVio;
using D9.Common;
using D9.DAL.Login;
using D9.BLL.Login;
using D9.BLL.Master;
using D9.Interface.Model;
using D9.Model;
using D9.Model.D9Master;

namespace D9.BLL
{
    /// <summary>
    /// 登录帮助：账套、服务器的查询，操作员登录（账套、用户、密码、加密锁与到期检查），
    /// 渠道商注册和微信号绑定。
    /// </summary>
    public class LoginHelper
    {
        /// <summary>
        /// Product name passed to the lock library's remaining-days and trial-days checks.
        /// </summary>
        private const string ProductName = "D9";
        /// <summary>
        /// The marker expiry value that TryGetDaysLeft treats as having no expiry.
        /// </summary>
        private const string NoExpiry = "2999-12-01";

        /// <summary>
        /// The one user object that Login reads its input from and fills with its results; callers
        /// see these changes through the reference they passed in.
        /// </summary>
        private readonly LoginUser user;

        /// <param name="user">登录信息</param>
        /// <param name="localDomain">用户访问的站点地址; the cloud version's licence gate
        /// (LoginCheckServerInfo) reads it from the request itself.</param>
        public LoginHelper(LoginUser user, string localDomain)
        {
            // A null user becomes an empty one, so later reads of its fields do not fail.
            this.user = user ?? new LoginUser();
        }

        #region 账套信息
        /// <summary>
        /// 账套库的账套信息（D9ZTInfo）；没有记录时为空的账套信息
        /// </summary>
        /// <param name="connectionString">账套库连接字符串</param>
        public static D9ZTInfoModel GetD9ZtInfo(string connectionString)
        {
            using (Task task = new Task(connectionString))
            {
                // A missing ZT info record gives a default model, never null.
                return new LoginDAL(task).GetD9ZtInfo() ?? new D9ZTInfoModel();
            }
        }

        /// <summary>
        /// 账套是否显示验证码；账套不存在时为 null
        /// </summary>
        public static D9AccountModel showVerificationCode(string connectionString, string ztName)
        {
            using (Task task = new Task(connectionString))
            {
                return new LoginDAL(task).GetVerificationCode(ztName);
            }
        }

        /// <summary>
        /// 登录账套在账户列表中的记录（单机版按账套名称和代码，云版按名称或代码）；不存在时为 null
        /// </summary>
        public D9AccountModel GetAccountInfo()
        {
            using (Task task = new Task(LoadDataAccess.D9MasterConnectionString))
            {
                return new LoginDAL(task).GetAccountInfo(user, (int)LoadDataAccess.SoftType);
            }
        }

        /// <summary>
        /// 账套关联的服务器；不存在时为 null
        /// </summary>
        public ServerInfoModel GetServerInfo(int serverId)
        {
            using (Task task = new Task(LoadDataAccess.D9MasterConnectionString))
            {
                return new LoginDAL(task).GetServerInfo(serverId);
            }
        }
        #endregion

        #region 登录
        /// <summary>
        /// 操作员登录：云版先检查站点授权；账套存在且未停用、未冻结，操作员存在且密码正确
        /// （微信登录时为绑定的操作员），加密锁未过期（未注册的在试用期内），操作员数不超过授权用户数，
        /// 账套未到期；通过后登录次数+1，用户写入会话。
        /// Code 0 is a login (Msg may hold a warning), a negative Code a refusal with its reason.
        /// </summary>
        public IResultInfo Login()
        {
            IResultInfo result = new ResultInfo();
            // WeChat logins skip the site licence check entirely.
            if (LoadDataAccess.SoftType == LoadDataAccess.SoftTypes.Cloud && !user.IsWxLogin)
            {
                IResultData check = new LoginCheckServerInfo().CheckServerInfo(user);
                if (!check.IsSuccess)
                {
                    // A failed check keeps its own negative ErrorCode. A code of zero or above is
                    // changed to -1, so the refusal cannot be mistaken for a successful login.
                    return Refuse(check.ErrorCode < 0 ? check.ErrorCode : -1, check.Msg);
                }
            }

            D9AccountModel account = GetAccountInfo();
            if (account == null)
            {
                return Refuse(-1, "账套信息不存在！");
            }
            if (account.Deleted == 1)
            {
                return Refuse(-1, "账套已被删除！");
            }
            // From here on the account's own database is used: its name and connection string are
            // stored on user before any account-level query.
            user.DBName = account.DbName;
            user.ConnectionString = LoadDataAccess.GetConnection(account.DbName);

            string warning = string.Empty;
            using (Task task = new Task(user.ConnectionString))
            {
                LoginDAL dal = new LoginDAL(task);
                // A missing record becomes a default model, so the stop and freeze checks read
                // default values instead of failing.
                D9ZTInfoModel zt = dal.GetD9ZtInfo() ?? new D9ZTInfoModel();
                if (zt.IsStop == 1)
                {
                    return Refuse(-1, "当前账套已停用！");
                }
                if (zt.Frozen == 1)
                {
                    return Refuse(-1, "当前账套已冻结！");
                }

                LoginUser operatorUser = dal.GetLoginUser(user);
                // For a WeChat login, the operator found must also carry the UserId already set on
                // user; a different id is refused as an unknown user.
                if (operatorUser.UserId <= 0 || (user.IsWxLogin && operatorUser.UserId != user.UserId))
                {
                    return Refuse(-1, "用户名不存在！");
                }
                // WeChat logins skip the password comparison.
                if (!user.IsWxLogin && !PasswordMatches(operatorUser.Password, user.Password))
                {
                    return Refuse(-1, "密码错误！");
                }

                // Accounts without a DogNumber skip the lock check. When the check passes, warning
                // may hold a reminder that later becomes the login Msg.
                if (!string.IsNullOrEmpty(account.DogNumber) && !CheckDog(account, ref warning))
                {
                    return Refuse(-1, warning);
                }

                int operatorCount = dal.GetOperatorCount();
                int userNumber = dal.GetDogUserNumber(account.DbName);
                // Equal counts pass: 5 operators with 5 licensed users can log in, but 6 operators
                // are refused.
                if (operatorCount > userNumber)
                {
                    return Refuse(-1, string.Format("当前操作员数【{0}】已超过授权用户数【{1}】，请联系服务商增加用户数！", operatorCount, userNumber));
                }

                int expDays;
                // No expiry, a date that cannot be parsed, or the NoExpiry marker skips this block
                // and leaves user.ExpDay unchanged.
                if (TryGetDaysLeft(account.ExpiringDate, out expDays))
                {
                    // Expiry today gives 0 days and still logs in; expiry yesterday gives -1 and
                    // is refused.
                    if (expDays < 0)
                    {
                        return Refuse(-1, "您使用的软件已到期，请及时联系服务商续费！");
                    }
                    user.ExpDay = expDays;
                }

                // The login count is raised only after every check has passed.
                dal.UpdateLoginCount(operatorUser.UserId, account.DbName);

                user.UserId = operatorUser.UserId;
                user.UserName = operatorUser.UserName;
                user.UserCode = operatorUser.UserCode;
                // Password is replaced with the stored value, so after login it holds the stored
                // hash rather than what the user typed.
                user.Password = operatorUser.Password;
                user.LoginCount = operatorUser.LoginCount;
                user.SysRow = operatorUser.SysRow;
                user.DogNumber = account.DogNumber;
                user.DealerID = account.DealerID;
                user.ShowVerificationCode = account.showVerificationCode == 1;
                user.CurrentOperatetorNumber = operatorCount;
                user.CurrentDogUserNumber = userNumber;
                // A readonly field cannot be passed by ref outside a constructor, so the reference
                // is passed through a local variable.
                LoginUser loginUser = user;
                dal.GetZtInfo(account.DbName, ref loginUser);
            }

            // The session gets the filled user only when every check has passed; each refusal
            // returns before this point.
            SessionManager.SetLoginUser(user);
            IHashObject writeDogLog = GetZTInfo.GetSysInfo(LoadDataAccess.D9MasterName, "writedoglog");
            // If the writedoglog setting is missing, the value defaults to "1".
            SessionManager.WriteDogLog = writeDogLog == null ? "1" : writeDogLog.GetValue<string>("subvalue", "1");
            result.Code = 0;
            result.Msg = warning;
            return result;
        }

        /// <summary>
        /// 加密锁检查：按加密锁服务器的验证日期计算剩余天数；已过期、未注册且试用期已过、
        /// 或取不到验证日期时不能登录。message 为拒绝的原因或到期提醒。
        /// </summary>
        private bool CheckDog(D9AccountModel account, ref string message)
        {
            string wsd = Galbenia.Configuration.AppSettings.GetString("DebugWsd");
            string verifyDate = GarveVio.GarveVio.getVerificaDate(wsd);
            DateTime date;
            // A missing verification date, or one that does not parse as a date, refuses the
            // login.
            if (string.IsNullOrEmpty(verifyDate) || !DateTime.TryParse(verifyDate, out date))
            {
                message = "加密锁验证失败，禁止登录！";
                return false;
            }
            string masterConnection = LoadDataAccess.D9MasterConnectionString;
            string dogMessage = string.Empty;
            int flag = dataBaseOper.getDogRemainDays(account.DogNumber, ProductName, masterConnection, user.ConnectionString, verifyDate, ref dogMessage);
            // Result 3 refuses with the library's message; any other result continues.
            if (flag == 3)
            {
                message = dogMessage;
                return false;
            }
            // Only result 1 runs the trial-period check, and a failure there gives the
            // unregistered-trial refusal.
            if (flag == 1 && !dataBaseOper.getDogLimitDaysOutOfDateRange(account.DogNumber, ProductName, masterConnection, user.ConnectionString, wsd, ref dogMessage))
            {
                message = "您使用的软件还没有被注册，试用期已过，请注册后使用！";
                return false;
            }
            // An accepted result returns the library's message, which may be empty; Login passes
            // it on as the warning.
            message = dogMessage;
            return true;
        }

        /// <summary>
        /// 密码为 MD5；操作员没有设置密码时只能以空密码登录
        /// </summary>
        private static bool PasswordMatches(string stored, string entered)
        {
            // If no password is stored, only null or empty input matches.
            if (string.IsNullOrEmpty(stored))
            {
                return string.IsNullOrEmpty(entered);
            }
            // The input is hashed and compared ignoring case, so a stored hash in upper-case or
            // lower-case hex matches either way; null input is hashed as empty text.
            return string.Equals(stored, StringHelper.MD5Encoding(entered ?? string.Empty), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 到期日期距今天的天数；没有到期日期或无限期（2999-12-01）时为 false
        /// </summary>
        private static bool TryGetDaysLeft(string expiringDate, out int days)
        {
            days = 0;
            DateTime date;
            // Only the date part is compared, so any time of day in the stored value is ignored.
            if (string.IsNullOrWhiteSpace(expiringDate) || !DateTime.TryParse(expiringDate, out date) || date.Date == DateTime.Parse(NoExpiry))
            {
                return false;
            }
            // Example: an expiry 10 days from today gives 10.
            days = (date.Date - DateTime.Today).Days;
            return true;
        }

        private static IResultInfo Refuse(int code, string message)
        {
            // A refusal carries the caller's code and message; Login uses -1 except where the site
            // check supplies its own negative code.
            return new ResultInfo { Code = code, Msg = message };
        }
        #endregion

        #region 渠道商注册
        /// <summary>
        /// 渠道商、销售员注册：在主库的管理员（MasterUser）中新增渠道商的登录用户，
        /// 上级为系统管理员（master）
        /// </summary>
        public IResultInfo doDealerRegister(DealerRegister dealer)
        {
            // Only the user name is required; a missing password is hashed as empty text.
            if (dealer == null || string.IsNullOrWhiteSpace(dealer.UserName))
            {
                return Refuse(-1, "请输入用户名！");
            }
            IHashObject data = new HashObject();
            data["UserName"] = dealer.UserName.Trim();
            // The trimmed user name is also used as the user code.
            data["UserCode"] = dealer.UserName.Trim();
            data["Password"] = StringHelper.MD5Encoding(dealer.DealerPassword ?? string.Empty);
            data["CompanyName"] = dealer.DealerName ?? string.Empty;
            data["Position"] = string.Empty;
            data["EMail"] = string.Empty;
            data["Tel"] = string.Empty;
            AdminLoginModel master = new AdminLoginBLL().GetAdmin();
            // If no master admin is found, ParID is 0.
            data["ParID"] = master == null ? 0 : master.ID;
            data["DealerID"] = dealer.DealerID;
            data["Remark"] = string.Empty;

            string masterConnection = LoadDataAccess.D9MasterConnectionString;
            SystemManagementBLL bll = new SystemManagementBLL();
            // The duplicate check runs before the save, on the master connection.
            if (bll.doCheckUserIsExist(masterConnection, data))
            {
                return Refuse(-1, "用户名已存在！");
            }
            IResultData saved = bll.doSaveSalesman(masterConnection, data);
            // The save's ErrorCode and Msg are copied unchanged into the result's Code and Msg.
            return new ResultInfo { Code = saved.ErrorCode, Msg = saved.Msg };
        }
        #endregion

        #region 微信登录
        /// <summary>
        /// 微信号绑定的操作员；未绑定时为 null
        /// </summary>
        public IHashObject doGetWeChatUser(string openid)
        {
            using (Task task = new Task(LoadDataAccess.D9MasterConnectionString))
            {
                return new LoginDAL(task).GetWeChatUser(openid);
            }
        }

        /// <summary>
        /// 绑定微信号：操作员先按账套、用户名、密码登录，通过后记下微信号与操作员的绑定
        /// </summary>
        public IResultInfo doBindWeChatUser(WXBindUser bindUser)
        {
            if (bindUser == null || string.IsNullOrWhiteSpace(bindUser.openid))
            {
                return Refuse(-1, "无法获取微信用户信息！");
            }
            // The full login runs first, including writing the session. A negative code is
            // returned unchanged, and nothing is bound.
            IResultInfo info = Login();
            if (info.Code < 0)
            {
                return info;
            }
            // These identity values come from user, which Login has just filled.
            bindUser.UserId = user.UserId;
            bindUser.UserCode = user.UserCode;
            bindUser.ZTName = user.ZTName;
            bindUser.ZTCode = user.ZTCode;
            bindUser.DBName = user.DBName;
            using (Task task = new Task(LoadDataAccess.D9MasterConnectionString))
            {
                new LoginDAL(task).BindWeChatUser(bindUser);
            }
            // The login result, including any warning, is returned after the binding is stored.
            return info;
        }
        #endregion
    }
}
