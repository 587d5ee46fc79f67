/*
 * Serves a second login-required department grid. It uses the incoming page parameters as the grid
 * filter, adds type 2 and Style Next, and exposes a delete that, unlike DeptList, writes no
 * operation log.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using D9.BLL;
using D9.BLL.BaseInfo;
using D9.BLL.BaseInfo.Dept;
using D9.Interface.BLL;
using D9.Interface.Model;
using D9.Model.BaseInfo;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
namespace D9.Base {
    [NeedLogin]
    public class DeptListLine : BasePageParent {
        IBaseInfo<DeptModel> deptInfo = BaseManager.CreateInstall<DeptModel>(BaseInfoType.DeptBLL);

        public override void Initialize() {
            base.Initialize();
            // data is the pageParams reference itself, not a copy, so adding type and Style also
            // changes pageParams for the rest of the request.
            IHashObject data = pageParams;
            data.Add("type", 2);
            data.Add("Style", "Next");
            CtxBag["gridDataSource"] = deptInfo.PageDataSource<IHashObject>(data);
        }
        [WebMethod]
        public IResultData DelData(IHashObject obj) {
            DeptModel deptModel = new DeptModel();
            deptModel.DeptID = obj.GetValue<int>("DeptID");
            deptModel.ParID = obj.GetValue<int>("ParID");
            return deptInfo.Delete(deptModel);
        }
        protected override int GetMenuId() {
            return 2513;
        }
    }
}
