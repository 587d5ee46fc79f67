/*
 * Fetches a D9DBInfo_Model for an appid via GetDbInfoDAL.GetConnstr inside CreateDbHelper and
 * returns it to the caller.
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
    public class GetDbInfoBLL : BLLParent<GetDbInfoDAL, D9DBInfo_Model>
    {

        public GetDbInfoBLL()
        {
        }

        public GetDbInfoBLL(string connstring)
        {
            ConnectionString = connstring;
        }

        public D9DBInfo_Model GetDbInfo(string appid)
        {
            // Starts as an empty model rather than null, so an unassigned callback yields a blank
            // model; whatever GetConnstr returns, including null, replaces it.
            D9DBInfo_Model listDB = new D9DBInfo_Model();
            CreateDbHelper(db =>
            {
                listDB = DAL.GetConnstr(appid);
            });
            return listDB;
        }


       
    }
}
