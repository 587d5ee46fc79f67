/*
 * Returns the DataTable from GetZTListDAL.GetDbList, a parameterless query run inside
 * CreateDbHelper.
 */
using System.Web;
using System.Data;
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
    public class GetZTListBLL : BLLParent<GetZTListDAL, ZTModel>
    {

        public GetZTListBLL()
        {
        }

        public GetZTListBLL(string connstring)
        {
            ConnectionString = connstring;
        }

        public DataTable GetZTList()
        {
            // Remains null when the callback does not assign it, so a null table can reach the
            // caller.
            DataTable listDB = null;
            CreateDbHelper(db =>
            {
                listDB = DAL.GetDbList();
            });
            return listDB;
        }
    }
}
