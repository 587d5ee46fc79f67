/*
 * Shows the warehouse or business-partner permissions of one role and saves changes to them.
 * Initialize turns the type parameter into a label and loads the grid through an IRole instance
 * resolved by StructureMap. The web methods pass the role and type straight to a new RoleBLL on
 * every call.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.Model.SysSet;
using StructureMap;
using System.Web;
using System.Web.UI;

namespace D9.SysSet
{
    [NeedLogin]
    public class AuthoritySet : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
            string roleId = this.pageParams["roleId"].ToString();
            string type = this.pageParams["type"].ToString();//1仓库，2往来单位

            string typeName = "";
            // Only "1" and "2" get a label; any other type leaves typeName empty.
            switch (type)
            {
                case "1":
                    typeName = "仓库";
                    break;
                case "2":
                    typeName = "往来单位";
                    break;
            }
            this.Context["type"] = type;
            this.Context["roleName"] = this.pageParams["roleName"];
            // Published under the key roldID, which the page must use exactly as written.
            this.Context["roldID"] = roleId;
            this.Context["typeName"] = typeName;

            IHashObject request = new HashObject();
            request.Add("type", type);
            request.Add("RoleID", roleId);
            this.Context["gridDataSource"] = roleBLL.PageDataSource<IHashObject>(request);
        }

        private D9.Interface.BLL.IRole<RoleModel> roleBLL = ObjectFactory.GetInstance<D9.Interface.BLL.IRole<RoleModel>>();

        [WebMethod]
        public bool AllData(int roldID, int type)
        {
            return new D9.BLL.SysSet.RoleBLL().AllData(roldID, type);
        }

        [WebMethod]
        public bool SaveData(RoleModel model, int type)
        {
            return new D9.BLL.SysSet.RoleBLL().SaveData(model, type);
        }

        [WebMethod]
        public bool DeleteData(RoleModel model, int type)
        {
            return new D9.BLL.SysSet.RoleBLL().DeleteData(model, type);
        }

    }
}
