/*
 * Page for copying a role's data. It lists roles through a "Copy" filter that carries the source
 * RoleID, and sends the chosen model to the role service's Copy.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using StructureMap;

using D9.Interface.Model;
using D9.Interface.BLL;

using D9.Model.SysSet;
using D9.BLL;
using D9.BLL.SysSet;
using D9.Common;
using D9.Model;

namespace D9.SysSet
{
    [NeedLogin]
    public class RoleChoice : D9.Base.BasePageParent
    {
        private IRole<RoleModel> roleBLL = ObjectFactory.GetInstance<IRole<RoleModel>>();

        public override void Initialize()
        {
            base.Initialize();

            // This is a direct unboxing, so RoleID must already be a boxed int or the cast throws
            // InvalidCastException.
            int roleID = (int)pageParams["RoleID"];

            Context["RoleName"] = pageParams["RoleName"];
            Context["RoleID"] = roleID;

            IHashObject roleHs = new HashObject();
            roleHs.Add("type", "Copy");
            roleHs.Add("RoleID", roleID);

            Context["gridDataSource"] = roleBLL.PageDataSource(roleHs);

        }

        [WebMethod]
        public bool CopyData(RoleModel model)
        {
            IResultData data = roleBLL.Copy(model);
            // Only the success flag reaches the client; any message in the result is dropped.
            return data.IsSuccess;
        }

        /// <summary>
        /// 功能目录
        /// </summary>
        protected override int GetMenuId()
        {
            return 0;
        }
    }
}
