/*
 * Login-only page that builds the management view of the custom base-type tree and serves delete
 * and tree-reload calls. Initialize calls IniForm, which puts the page settings and the tree data
 * into CtxBag and sends the IsExpandTreeNode setting to the client. DelNode builds a model from
 * posted keys and returns the BLL delete result. GetTreeData runs the same "C" tree query as
 * IniForm and turns it into node script data.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using D9.BLL;
using D9.BLL.BaseInfo;
using D9.BLL.BaseInfo.BtypeInfo;
using D9.BLL.SysSet;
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
    public class CustomBaseTreeManage:Page {
        public override void Initialize() {
            base.Initialize();
            IniForm();
        }
        private void IniForm() {

            // operateType and modeType fall back to "Base" when absent.
            CtxBag["operateType"] = pageParams.ContainsKey("operateType") ? pageParams["operateType"] : "Base";
            CtxBag["modeType"] = pageParams.ContainsKey("modeType") ? pageParams["modeType"] : "Base";
            // operateShow is true only when operateType, passed or defaulted, reads "Base".
            CtxBag["operateShow"] = CtxBag["operateType"].ToString() == "Base";
            // Unlike the keys above, baseType is read with no presence check, so each request is
            // expected to carry it.
            CtxBag["baseType"] = pageParams["baseType"].ToString();
            CtxBag["typeMaxLevel"] = 5;
            CtxBag["dataTableTree"] = BaseManager.CreateInstall<TreeNodeManageModel>(BaseInfoType.TreeNodeManage).QueryData<object>("C").CustomData;
            //添加是否展开树【根据表里的配置项为准】	
            AboutSoftBLL srv = new AboutSoftBLL();
            DataTable dt = srv.getOtherCfg(SessionManager.ConnectionString);
            // Selects the config row whose CfgName is IsExpandTreeNode.
            DataRow [] drr = dt.Select("CfgName='IsExpandTreeNode'");
            // Takes the first matching row and parses its value as an integer, e.g. "1" becomes 1,
            // so at least one row with numeric text is expected.
            base.AddClientContext("IsExpandTreeNode", int.Parse(drr[0]["CfgValue"].ToString()),true);
        }
        [WebMethod]
        public IResultData DelNode(IHashObject obj) {
            CustomBaseTypeModel model = new CustomBaseTypeModel();
            // Missing typecode or typename become empty strings.
            model.TypeCode = obj.GetValue<string>("typecode", string.Empty);
            model.TypeName = obj.GetValue<string>("typename", string.Empty);
            model.CustTypeID = obj.GetValue<int>("typeid");
            return new CustomBaseTypeBLL().Delete(model);
        }
        [WebMethod]
        public object GetTreeData(string baseType) {
            // The query result is cast with "as", so data that is not an ITreeNode reaches
            // TreeView as null.
            return TreeView.GetNodeScriptData((BaseManager.CreateInstall<TreeNodeManageModel>(BaseInfoType.TreeNodeManage).QueryData<object>("C")).CustomData as ITreeNode);
        }
    }
}
