/*
 * Page for creating and editing roles. IniForm uses the page's type parameter to decide whether to
 * start empty or load an existing role, and Save sends the submitted model to Add or Update based
 * on the model's own type.
 */
using System;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using StructureMap;

using D9.Interface.Model;
using D9.Interface.BLL;

using D9.Model.SysSet;
using D9.BLL;
using D9.Common;
using D9.BLL.SysSet;

namespace D9.SysSet
{
    [NeedLogin]
    public class RoleEdit : Page
    {
        private IRole<RoleModel> roleBLL = ObjectFactory.GetInstance<IRole<RoleModel>>();
        public override void Initialize()
        {
            base.Initialize();
            Context["UserID"] = SessionManager.UserID;
            Context["LabelStyle"] = D9Settings.LabelStyle; // 为了显示收缩样式
            IniForm();
        }


        private void IniForm()
        {
            // This is an exact, case-sensitive match, so any other value, including "new", takes
            // the edit branch and then needs a RoleID.
            if (pageParams["type"].ToString() == "New")    //new
            {
                Context["gridDataSource"] = null;
            }
            else                                         //modify
            {
                // A local RoleBLL instance, not the injected field of the same name, loads the
                // form data.
                RoleBLL roleBLL = new RoleBLL();
                Context["gridDataSource"] = roleBLL.GetFormData(Convert.ToInt32(pageParams["RoleID"].ToString()));
            }

            Context["dataSource"] = pageParams; //RoleID
        }
        /// <summary>
        /// 保存数据方法
        /// </summary>
        [WebMethod]
        public IResultData Save(RoleModel model)
        {
            // The choice follows model.type sent by the client, not the page parameter read in
            // IniForm.
            if (model.type == "New")
            {
                return roleBLL.Add(model);
            }
            else
            {
                return roleBLL.Update(model);
            }

        }

    }
}
