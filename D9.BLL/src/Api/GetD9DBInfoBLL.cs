/*
 * Looks up rows for an appid through GetD9DBInfoDAL.GetD9DbInfo inside CreateDbHelper and returns
 * them as an IHashObjectList.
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
    public class GetD9DBInfoBLL : BLLParent<GetD9DBInfoDAL, D9DBInfo_Model>
    {

        public GetD9DBInfoBLL()
        {
        }

        public GetD9DBInfoBLL(string connstring)
        {
            ConnectionString = connstring;
        }

        public IHashObjectList GetD9DbInfo(string appid)
        {
            // Stays null if the callback does not assign it, so a null list can reach the caller.
            IHashObjectList listDB = null;
            CreateDbHelper(db =>
            {
                listDB = DAL.GetD9DbInfo(appid);
            });
            return listDB;
        }
    }
}
