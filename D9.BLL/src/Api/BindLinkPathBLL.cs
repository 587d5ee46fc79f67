/*
 * Forwards a LinkPath_Model to BindLinkPathDAL.BindLinkPath inside a CreateDbHelper callback and
 * hands the DAL's result back through the ref parameter, replacing whatever object the caller
 * passed in. The constructor that takes a connection string sets the inherited ConnectionString
 * before any call is made.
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
    public class BindLinkPathBLL : BLLParent<BindLinkPathDAL, LinkPath_Model>
    {

        public BindLinkPathBLL()
        {
        }

        public BindLinkPathBLL(string connstring)
        {
            ConnectionString = connstring;
        }

        /// <summary>
        /// 绑定从库
        /// </summary>
        /// <param name="model"></param>
        /// <param name="result"></param>
        public void BindLinkPath(LinkPath_Model model,ref IResultData result)
        {
            // A container-resolved IResultData is the fallback; it reaches the caller only if the
            // callback never assigns dalresult.
            IResultData dalresult = ObjectFactory.GetInstance<IResultData>();
            CreateDbHelper(db =>
            {
                dalresult = DAL.BindLinkPath(model);
            });
            result = dalresult;
        }
    }
}
