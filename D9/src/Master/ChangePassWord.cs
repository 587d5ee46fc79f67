/*
 * Changes the signed-in master's password. Save rejects, in this order, a blank old password, a
 * weak new one, a mismatched confirmation and the value 123456. Only after those checks does it
 * ask AdminLoginBLL to update the account identified by the session name and server key.
 */
using System;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using D9.BLL.Master;
using System.Text.RegularExpressions;
using D9.Interface.Model;
using StructureMap;

namespace D9.Master
{
    [MasterNeedLogin]
    public class ChangePassWord : BaseMasterPage
    {
     
        public override void Initialize()
        {
            base.Initialize();
           
        }

        [WebMethod]
        public IResultData Save(IHashObject paramsInfo)
        {
            var result = ObjectFactory.GetInstance<IResultData>();
            var oldPwd = paramsInfo.GetValue<string>("OldPwd", string.Empty);
            if (string.IsNullOrWhiteSpace(oldPwd))
            {
                result.ErrorCode = -1;
                result.Msg = "输入的原密码不能为空,请确认!";
                return result;
            }
            var pwd = paramsInfo.GetValue<string>("Pwd", string.Empty);
            var cPwd = paramsInfo.GetValue<string>("CPwd", string.Empty);
            // Needs at least one uppercase letter, one lowercase letter and one digit, with 8 to
            // 20 characters in all. "Abcdef12" passes; "abcdef12" fails because it has no
            // uppercase letter.
            string reg = @"^(?=.*?[A-Z])(?=.*?[a-z])(?=.*?[0-9]).{8,20}$";//8位数字大小写字母组合正则
            if (!Regex.IsMatch(pwd, reg))
            {
                result.ErrorCode = -1;
                result.Msg = "输入的新密码必须由大小写字母+数字组合而成，且必须>=8位字符!";
                return result;
            }
            if (!cPwd.Equals(pwd))
            {
                result.ErrorCode = -1;
                result.Msg = "两次输入的密码不一致!";
                return result;
            }
            if (pwd.Equals("123456"))
            {
                result.ErrorCode = -1;
                result.Msg = "修改密码不能与初始密码一致!";
                return result;
            }

            var idata = new AdminLoginBLL().UpdateMasterUser(MasterSessionManager.GetMasterName, oldPwd, pwd, MasterSessionManager.GetMasterServerKey);
            // Any non-zero code from the update is reported as -1, carrying the update's own
            // message.
            if (idata.ErrorCode != 0)
            {
                result.ErrorCode = -1;
                result.Msg = idata.Msg;
                return result;
            }

            result.ErrorCode = 0;
            return result;
        }
    }
}
