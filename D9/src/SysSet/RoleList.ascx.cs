/*
 * Role list page. It builds the grid source with a "Role" filter and forwards deletion of a chosen
 * role model to the role service.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using StructureMap;

using D9.Interface.Model;
using D9.Interface.BLL;

using D9.Model.SysSet;
using D9.BLL;
using D9.Common;

namespace D9.SysSet
{
    [Galbenia.Web.Script.NeedLogin]
    public class RoleList : Base.BasePageParent
    {
        private IRole<RoleModel> roleBLL = ObjectFactory.GetInstance<IRole<RoleModel>>();

        public override void Initialize()
        {
            base.Initialize();

            IHashObject roleHs = new HashObject();
            // The "type" key selects the role listing; RoleChoice passes "Copy" to the same
            // PageDataSource.
            roleHs.Add("type", "Role");
            Context["gridDataSource"] = roleBLL.PageDataSource(roleHs);

        }

        /// <summary>
        /// 前台页面删除数据
        /// </summary>
        [WebMethod]
        public IResultData DelData(RoleModel model)
        {
            return roleBLL.Delete(model);            
        }


        /// <summary>
        /// 功能目录
        /// </summary>
        protected override int GetMenuId()
        {
            return 3008;
        }
    }
}
