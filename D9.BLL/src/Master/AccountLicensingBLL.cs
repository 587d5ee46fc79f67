/*
 * Generates the update basis when an account is opened. SaveToken opens a connection from
 * CreateDB, passes it and the server registration model to the static
 * AccountLicensingDAL.AccountLic, and returns that result after the connection is disposed.
 */
using D9.Interface.Model;
using D9.DAL.Master;
using D9.Model.D9Master;
using D9.Interface;
using StructureMap.Attributes;
using D9.Common;
using Galbenia.Web.Script;
using D9.DAL.Api;
using D9.DogHelper;

namespace D9.BLL.Master
{
    public class AccountLicensingBLL : BaseBLLParent
    {
        private AccountLicensingDAL DAL;
        public AccountLicensingBLL()
        {
            DAL = new AccountLicensingDAL();
        }

        /// <summary>
        /// 开户生成更新依据
        /// </summary>
        /// <param name="smodel"></param>
        /// <returns></returns>
        public IResultData SaveToken(D9.Model.D9Master.ServersRegist smodel)
        {
            using (var db = CreateDB())
            {
                return AccountLicensingDAL.AccountLic(db, smodel);
            }
        }
    }
}
