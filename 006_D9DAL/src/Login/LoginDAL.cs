using Galbenia.Task;

namespace D9.DAL.Login
{
    /// <summary>
    /// 登录相关数据: the operator's account data and, in LoginDAL.Limit.cs, roles and rights.
    /// Runs on the task the BLL opened for the account database.
    /// </summary>
    public partial class LoginDAL : DALParent
    {
        public LoginDAL(Task db)
            : base(db)
        {
        }
    }
}
