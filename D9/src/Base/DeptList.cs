/*
 * Backs the login-required department list page. On load it puts the department tree and the first
 * grid page into CtxBag. Its web methods return tree data and paths, and check, delete, start or
 * stop a department. Each page keeps two BaseManager instances, one for the tree and one for
 * department records. Delete, start and stop write an operation log entry only when the BLL result
 * reports success.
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
    public class DeptList : BasePageParent {
        IBaseInfo<DeptModel> deptTree = BaseManager.CreateInstall<DeptModel>(BaseInfoType.DeptTreeBLL);
        IBaseInfo<DeptModel> deptInfo = BaseManager.CreateInstall<DeptModel>(BaseInfoType.DeptBLL);

        public override void Initialize() {
            base.Initialize();
            CtxBag["treeDataSource"] = deptTree.QueryData<int>(0).CustomData;
            IHashObject data = new HashObject();
            data.Add("type", 1);
            data.Add("Style", "Next");
            CtxBag["gridDataSource"] = deptInfo.PageDataSource<IHashObject>(data);
        }
        [WebMethod]
        public object GetTreeData() {
            return TreeView.GetNodeScriptData((deptTree.QueryData<object>(null)).CustomData as ITreeNode);
        }
        [WebMethod]
        public string GetPath(int DeptID) {
            // The cast requires BaseManager to return a DeptTreeBLL for DeptTreeBLL; any other
            // type throws InvalidCastException here.
            return ((DeptTreeBLL)deptTree).GetPath(DeptID);
        }
        [WebMethod]
        public IResultData CheckBefore(int DeptID) {
            DeptBLL bll = (DeptBLL)deptInfo;
            return bll.CheckBefore(DeptID);
        }
        [WebMethod]
        public IResultData DelData(IHashObject obj) {
            DeptModel deptModel = new DeptModel();
            deptModel.DeptID = obj.GetValue<int>("DeptID");
            deptModel.ParID = obj.GetValue<int>("ParID");
            IResultData r = deptInfo.Delete(deptModel);
            if (r.IsSuccess) {
                WriteOperatedRecord(deptModel.DeptID, "Delete");
            }
            return r;
        }
        [WebMethod]
        public IResultData StartData(int DeptID) {
            // The same IsOperability call serves both actions: 1 here, 0 in StopData.
            IResultData r = deptInfo.IsOperability<int>(1, DeptID);
            if (r.IsSuccess) {
                WriteOperatedRecord(DeptID,  "Start");
            }
            return r;
        }
        [WebMethod]
        public IResultData StopData(int DeptID) {
            IResultData r = deptInfo.IsOperability<int>(0, DeptID);
            if (r.IsSuccess) {
                WriteOperatedRecord(DeptID, "Stop");
            }
            return r;
        }
        protected override int GetMenuId() {
            return 2513;
        }

        /// <summary>
        /// Builds a log entry with BaseType D and IfParentClass 0 and hands it to a new DeptBLL, so
        /// each successful delete, start or stop here is logged under the department id.
        /// </summary>
        private void WriteOperatedRecord(int DeptID, string OperateType) {
            DeptBLL bll = new DeptBLL();
            BaseOperatedRecordModel OperatedRecordModel = new BaseOperatedRecordModel();
            OperatedRecordModel.IfParentClass = 0;
            OperatedRecordModel.BaseInfoID = DeptID;
            OperatedRecordModel.OperateType = OperateType;
            OperatedRecordModel.BaseType = "D";
            bll.WriteOperatedRecord(OperatedRecordModel);
        }
    }
}
