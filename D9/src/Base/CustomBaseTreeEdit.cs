/*
 * Login-only page that sets up the edit form for a custom base-type tree node and saves new nodes.
 * Initialize reads the optional "action" parameter: "Modify" turns the add controls off and the
 * path display on, and the flags go into CtxBag with the raw parameters. SaveData maps posted
 * fields onto a CustomBaseTypeModel and returns the result of the BLL Add call.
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
using D9.Interface.Model;
using D9.Model.BaseInfo;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
namespace D9.Base {
    [NeedLogin]
    public class CustomBaseTreeEdit:Page {
        public override void Initialize() {
            base.Initialize();
            // Replace a missing parameter set with an empty one so the key lookups below do not
            // fail.
            if (pageParams == null) pageParams = new HashObject();
            bool addvisible = true;
            bool enable = true;
            // A missing action becomes "", which counts as add mode: addvisible stays true and
            // PathVisible false.
            string action = pageParams.ContainsKey("action") ? pageParams["action"].ToString() : "";
            if (action == "Modify") {
                addvisible = false;
            }
            CtxBag["Enable"] = enable;
       
            CtxBag["PathVisible"] = action == "Modify";
            CtxBag["addvisible"] = addvisible;
            CtxBag["LabelStyle"] = D9Settings.LabelStyle;
            CtxBag["obj"] = pageParams;
            
        }
        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [WebMethod]
        public IResultData SaveData(IHashObject data) {
            CustomBaseTypeModel model = new CustomBaseTypeModel();
            // Posted values are copied onto matching model fields before the BLL add runs.
            StringHelper.ConvertFields<CustomBaseTypeModel>(data, model);
            return new CustomBaseTypeBLL().Add(model);
        }
    }
}
