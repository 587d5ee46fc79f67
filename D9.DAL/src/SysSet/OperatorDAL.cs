using System.Data;
using D9.Common;
using D9.Interface.Model;
using Galbenia.Web.Script;

namespace D9.DAL.SysSet
{
    /// <summary>
    /// 操作员 (SS_Operator, one per employee of BD_Employee; passwords are stored MD5-encoded and
    /// an empty password as empty text). ElyID 1 is the system administrator.
    /// </summary>
    public class OperatorDAL : DALParent
    {
        /// <summary>
        /// 操作员列表
        /// </summary>
        public DataTable GetList()
        {
            return Db.ExecuteSQL(@"SELECT o.ElyID, e.ElyCode, e.ElyName, o.Stt, o.LoginCount, o.SysRow
                                   FROM SS_Operator o INNER JOIN BD_Employee e ON o.ElyID = e.ElyID ORDER BY e.ElyCode");
        }

        /// <summary>
        /// 重置密码 to the empty password.
        /// </summary>
        public IResultData ResetPassword(int elyID)
        {
            return SetPassword(elyID, string.Empty);
        }

        /// <summary>
        /// 修改密码: the old password must match the stored one.
        /// </summary>
        public IResultData ModifyPassword(int elyID, string oldPassword, string newPassword)
        {
            Db.AddParameter("@ElyID", elyID);
            IHashObject row = Db.SelectFirstRow("SELECT [Password] FROM SS_Operator WHERE ElyID = @ElyID");
            if (row == null || (row.GetValue<string>("Password", null) ?? string.Empty) != StringHelper.MD5Encoding(oldPassword))
            {
                IResultData refused = new ResultData();
                refused.IsSuccess = false;
                refused.CustomData = "原密码不正确";
                return refused;
            }
            return SetPassword(elyID, newPassword);
        }

        private IResultData SetPassword(int elyID, string password)
        {
            return SaveTransaction.Run(Db, delegate
            {
                Db.AddParameter("@Password", StringHelper.MD5Encoding(password));
                Db.AddParameter("@ElyID", elyID);
                Db.ExecuteNonQuerySQL("UPDATE SS_Operator SET [Password] = @Password WHERE ElyID = @ElyID");
            }, "密码保存失败，请重试！");
        }

        /// <summary>
        /// 删除操作员 with its role; the system administrator is refused.
        /// </summary>
        public IResultData Delete(int elyID)
        {
            if (elyID == 1)
            {
                IResultData refused = new ResultData();
                refused.IsSuccess = false;
                refused.CustomData = "系统管理员不能删除";
                return refused;
            }
            return SaveTransaction.Run(Db, delegate
            {
                Db.AddParameter("@ElyID", elyID);
                Db.ExecuteNonQuerySQL("DELETE FROM SS_Oper_Role WHERE OperID = @ElyID DELETE FROM SS_Operator WHERE ElyID = @ElyID");
            }, "操作员删除失败，请重试！");
        }
    }
}
