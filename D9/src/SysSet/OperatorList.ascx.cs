/*
 * Operator management page. It exposes the grid source and the add, password-reset and delete
 * actions, each passed straight to an IOperator instance resolved through StructureMap when the
 * page object is created.
 */
using System.Collections;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.Interface.BLL;
using D9.Interface.Model;
using D9.Model;
using StructureMap;
using D9.BLL.SysSet;
using D9.Common;
using D9.Model.SysSet;

namespace D9.SysSet
{
    [NeedLogin]
    public class OperatorList : Base.BasePageParent
    {
        private IOperator opera = ObjectFactory.GetInstance<IOperator>();

        /// <summary>
        /// 初始化页面。
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // A null filter is handed to the service for the initial grid.
            Context["gridDataSource"] = opera.PageDataSource(null);                            
        }

        /// <summary>
        /// 保存用户
        /// </summary>
        [WebMethod]
        public IResultData AddList(IList objList)
        {
            LoginUser sessionUserLogin = (LoginUser)Session["userLogin"];
            return opera.AddList(objList);
        }

        /// <summary>
        /// 重置密码
        /// </summary>
        [WebMethod]
        public IResultData ReSetPassWord(int ElyID)
        {
            return opera.ReSetPassWord(ElyID);
        }

        /// <summary>
        /// 删除操作员
        /// </summary>
        [WebMethod]
        public IResultData Delete(int ElyID)
        {
            return opera.Delete(ElyID);
        }

        /// <summary>
        /// 检查操作员不能删除自己
        /// </summary>
        [WebMethod]
        public bool Check(int ElyID)
        {
            // Compares the id with the session's logged-in user. Delete does not call this, so the
            // check only takes effect when the client asks for it first.
            return SessionManager.GetLoginUser().UserId == ElyID;
        }
        /// <summary>
        /// 功能目录
        /// </summary>
        protected override int GetMenuId()
        {
            // Fixed menu id returned through the base page's GetMenuId override.
            return 3007;
        }

    }
}
