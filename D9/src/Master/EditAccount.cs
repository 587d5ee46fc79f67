/*
 * Edits an account set. Initialize hands the page parameters to the form. doEditAccount saves the
 * model through CreateAccountBLL and rewrites the message around the account's FullName.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using D9.BLL.Master;
using System.Data.SqlClient;
using D9.Interface.Model;
using D9.Common;
using D9.Model.D9Master;
using D9.SQLMapper;
using D9.Model;

namespace D9.Master
{
    public class EditAccount : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            var p = (pageParams as IHashObject);
          
          
            Context["obj"] = p;
            Context["dbname"] = p.GetValue<string>("DbName");

        }


        [WebMethod]
        public IResultData doEditAccount(D9AccountModel model)
        {
            CreateAccountBLL accbll = new CreateAccountBLL();
            IResultData idata = new ResultData();
     
            idata = accbll.EditAccount(model);
            // A code of zero or above counts as success. A failure message keeps the BLL's own
            // text in brackets, e.g. "账套 X 修改失败！(reason)".
            if (idata.ErrorCode >= 0)
            {
                idata.Msg = "账套 " + model.FullName + " 修改成功！";
            }
            else
            {
                idata.Msg = "账套 " + model.FullName + " 修改失败！(" + idata.Msg + ")";
            }
            return idata;
        }

    }
}
