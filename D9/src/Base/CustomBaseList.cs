/*
 * Serves a login-required list page and its script-callable methods for one base-info kind. On
 * load it puts tree data and the first grid page into CtxBag. Its web methods delete a record,
 * delete a tree node, or rebuild tree data for a given base type. Each call builds its own BLL
 * object, so the methods share no state beyond the custom field.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using D9.BLL;
using D9.BLL.BaseInfo;
using D9.BLL.BaseInfo.BtypeInfo;
using D9.Common;
using D9.Interface.BLL;
using D9.Interface.Model;
using D9.Model.BaseInfo;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
namespace D9.Base {
    [NeedLogin]
    public class CustomBaseList : BasePageParent {
        /// <summary>
        /// Created for each page instance through BaseManager and used only by Initialize; Delete
        /// uses a fresh CustomBaseBLL instead.
        /// </summary>
        IBaseInfo<CustomBaseModel> custom = BaseManager.CreateInstall<CustomBaseModel>(BaseInfoType.CustomBaseBLL);
        public override void Initialize() {
            base.Initialize();
            CtxBag["dataTableTree"] = BaseManager.CreateInstall<TreeNodeManageModel>(BaseInfoType.TreeNodeManage).QueryData<object>("C").CustomData;
            IHashObject data = new HashObject();
            // QueryIndex -1, an empty QueryData and ParId 1 are the filter values passed to
            // PageDataSource for the first grid load.
            data["QueryIndex"] = -1;
            data["QueryData"] = "";
            data["ParId"] = 1;
            CtxBag["gridDataSource"] = custom.PageDataSource<IHashObject>(data);
        }
        [WebMethod]
        public IResultData Delete(IHashObject data) {
            CustomBaseModel model = new CustomBaseModel();
            // Copies matching keys from the posted hash onto the model's fields before the delete
            // runs.
            StringHelper.ConvertFields<CustomBaseModel>(data, model);
            return new CustomBaseBLL().Delete(model);
        }
        [WebMethod]
        public IResultData DelNode(IHashObject obj) {
            CustomBaseTypeModel model = new CustomBaseTypeModel();
            model.TypeCode = obj.GetValue<string>("typecode", string.Empty);
            model.TypeName = obj.GetValue<string>("typename", string.Empty);
            model.CustTypeID = obj.GetValue<int>("typeid");
            return new CustomBaseTypeBLL().Delete(model);
        }
        [WebMethod]
        public object GetTreeData(string baseType) {
            return TreeView.GetNodeScriptData((BaseManager.CreateInstall<TreeNodeManageModel>(BaseInfoType.TreeNodeManage).QueryData<object>(baseType)).CustomData as ITreeNode);
        }
        protected override int GetMenuId() {
            return 2522;
        }
    }
}
