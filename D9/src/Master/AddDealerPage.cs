/*
 * Serves the salesman form of the master console. Initialize seeds the form from the signed-in
 * administrator and picks edit or new mode. doSaveSalesman stamps session values onto the
 * submitted data, encodes the password, and saves the record unless the user already exists.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using D9.BLL.Master;
using D9.Interface.Model;
using D9.Common;
using D9.Model.D9Master;
using D9.SQLMapper;
using D9.Model;
using System.Data.SqlClient;

namespace D9.Master
{
    [MasterNeedLogin]
    public class AddDealerPage : BaseMasterPage<HashObject>
    {
        public override void  Initialize()
        {
            base.Initialize();
            AdminLoginModel admin = MasterSessionManager.GetMasterUser;
            HashObject _Hash = new HashObject();
            _Hash["DealerCode"] = admin.DealerCode;
            _Hash["ParDealerCode"] = admin.UserName;
            _Hash["ParID"] = admin.ID;
            // A missing id falls back to -1, which means a new entry with the password field
            // shown. Any id of 0 or more means editing, with the password hidden.
            if (pageParams.GetValue<int>("id", -1) >= 0)
            {
                Context["title"] = "修改业务员信息";
                Context["isshowpwd"] = false;
            }
            else
            {
                Context["title"] = "空白新增";
                Context["isshowpwd"] = true;
            }
            Context["data"] = _Hash;
        }


        [WebMethod]
        public IResultData doSaveSalesman(IHashObject data)
        {
            IResultData _result = new ResultData();
            SystemManagementBLL _SalemanManageBLL = new SystemManagementBLL();
            data["CompanyName"] = MasterSessionManager.GetCompanyName;
            data["DealerID"] = MasterSessionManager.GetDealerID;
            // The submitted password is replaced by its MD5Encoding result before both the
            // existence check and the save. A missing password is encoded from an empty string.
            data["Password"] = StringHelper.MD5Encoding(data.GetValue<string>("Password", "").ToString());
            if (_SalemanManageBLL.doCheckUserIsExist(LoadDataAccess.D9MasterConnectionString, data))
            {
                // -5 signals a duplicate user, and nothing is saved.
                _result.ErrorCode = -5;
                _result.Msg = "业务员已存在！";
                return _result;
            }

            _result = _SalemanManageBLL.doSaveSalesman(LoadDataAccess.D9MasterConnectionString, data);
            return _result;
        }
    }
}
