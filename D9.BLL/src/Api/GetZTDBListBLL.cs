/*
 * Returns the IHashObjectList that GetZTDBListDAL.GetDbZtList produces for a
 * CustomerRegisterModel, with the DAL call run inside CreateDbHelper.
 */
using System.Web;
using StructureMap;
using Galbenia.Web.Script;
using D9.Model.BaseInfo;
using D9.DAL.BaseInfo;
using D9.Interface.Model;
using D9.DAL;
using D9.Common;
using D9.Model.Api;
using D9.DAL.Api;

namespace D9.BLL.Api
{
    /// <summary>
    /// 绑定用户业务逻辑
    /// </summary>
    [AutoCreateDAL]
    public class GetZTDBListBLL : BLLParent<GetZTDBListDAL, ZTModel>
    {

        public GetZTDBListBLL()
        {
        }

        public GetZTDBListBLL(string connstring)
        {
            ConnectionString = connstring;
        }

        public IHashObjectList GetZTList(CustomerRegisterModel model)
        {
            // Null until the callback assigns it; the method returns whatever the DAL gave, null
            // included.
            IHashObjectList listDB = null;
            CreateDbHelper(db =>
            {
                listDB = DAL.GetDbZtList(model);
            });
            return listDB;
        }
    }
}
