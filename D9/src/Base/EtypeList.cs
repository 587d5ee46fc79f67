/*
 * Backs the login-required employee list page and keeps an outside API in step with local employee
 * changes. Every change goes to the local BLL. Only when the session database equals
 * EShopZT.DBName and IsBindCompany() is true are changes also sent as EtypeUpEntity lists through
 * EtypeDelete or EtypeUp. A successful push marks rows through EtypeBLL.DealStatus. Delete, start
 * and stop log an operation when the local result succeeds. UpdateEly is public so EtypeEdit can
 * reuse it after a save.
 */
using Galbenia.Task;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using D9.BLL;
using D9.BLL.BaseInfo;
using D9.BLL.BaseInfo.Dept;
using D9.BLL.BaseInfo.Etype;
using D9.BLL.OSMgt;
using D9.Interface.BLL;
using D9.Interface.Model;
using D9.Model.BaseInfo;
using MyGJP.SDK;
using MyGJP.SDK.InterfaceHandle;
using MyGJP.SDK.InterfaceEntity;
using StructureMap;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
namespace D9.Base {
    [NeedLogin]
    public class EtypeList : BasePageParent {
        IBaseInfo<DeptModel> deptTree = BaseManager.CreateInstall<DeptModel>(BaseInfoType.DeptTreeBLL);
        IBaseInfo<EtypeModel> eType = BaseManager.CreateInstall<EtypeModel>(BaseInfoType.EtypeBLL);

        public override void Initialize() {
            base.Initialize();
            // The tree is queried with 1 here, where DeptList uses 0, and the grid starts with a
            // null filter.
            CtxBag["treeDataSource"] = deptTree.QueryData<int>(1).CustomData;
            CtxBag["gridDataSource"] = eType.PageDataSource<object>(null);
        }
        [WebMethod]
        public string GetPath(int id) {
            return ((DeptTreeBLL)deptTree).GetPath(id);
        }
        [WebMethod]
        public IResultData DelData(EtypeModel model) {
            // Without a matching database and bound company, deletion is local only, with no check
            // and no API call.
            if (EShopZT.DBName != SessionManager.DBName || !EShopZT.IsBindCompany()) { return eType.Delete(model); }
            IResultData r = ObjectFactory.GetInstance<IResultData>();
            string strTips = string.Empty;
            #region [判断是否能删除]
            // The procedure gets the id and type E, and the first cell of its first row is read as
            // text. An empty text sends the delete to the API first; any other text skips the API.
            using (Task db = new Task(SessionManager.ConnectionString)) {
                db.AddParameter("@TypeID", model.ElyID);
                db.AddParameter("@Type", 'E');
                strTips = db.ExecuteProcedure("UP_BD_CheckUsed").Rows[0][0].ToString();
            }
            #endregion
            try {
                if (String.IsNullOrEmpty(strTips)) {
                    #region[调用接口]
                    EtypeDelete callAPI = new EtypeDelete();
                    // isdelete true and isstop false mark this single-item list as a delete
                    // request.
                    EtypeUpEntity entity = new EtypeUpEntity() { typeid = model.ElyID.ToString(), usercode = model.ElyCode, fullname = model.ElyName, comment = model.Remark, phone = model.Tel, namepy = model.Spell, isdelete = true, isstop = false };
                    List<EtypeUpEntity> content = new List<EtypeUpEntity>();
                    content.Add(entity);
                    ApiResult apiResult = callAPI.CallApi(content);
                    #endregion
                    // A local delete follows API success or an error text containing the
                    // duplicate-delete message, so a record already gone remotely is still removed
                    // locally. Otherwise the API's msg value is returned as CustomData with
                    // IsSuccess false.
                    if (apiResult.P_Code == ProcessCode.CommonSuccess||apiResult.ErrorMsg.Contains("重复删除")) {
                        r = eType.Delete(model);
                    } else {
                        r.IsSuccess = false;
                        r.CustomData = apiResult.ResultData["msg"];
                    }
                } else {
                    r = eType.Delete(model);
                }
            } catch {
                r = eType.Delete(model);
            }
            
            if (r.IsSuccess) {
                WriteOperatedRecord(model.ElyID, "Delete");
            }
            return r;
        }
        [WebMethod]
        public IResultData StartData(int ElyID) {
            IResultData r = ObjectFactory.GetInstance<IResultData>();
            try {
                // The local start runs first. Only on success is the record reloaded through
                // GetDetailData and pushed with Stt 1, which UpdateEly sends as isstop false.
                r = eType.IsOperability<int>(1, ElyID);
                if (r.IsSuccess) {
                    EtypeModel Model = new EtypeModel();
                    IHashObject detail = new EtypeBLL().GetDetailData(ElyID);
                    Model.ElyID = ElyID;
                    Model.ElyCode = detail["ElyCode"].ToString();
                    Model.ElyName = detail["ElyName"].ToString();
                    Model.Spell = detail["Spell"].ToString();
                    Model.Remark = detail["Remark"].ToString();
                    Model.Tel = detail["Tel"].ToString();
                    Model.Stt = 1;
                    UpdateEly(Model, 0);
                }
            } catch {
                // After any exception the start is run again locally, and the log and return value
                // come from this second call.
                r = eType.IsOperability<int>(1, ElyID);
            }
            
            if (r.IsSuccess) {
                WriteOperatedRecord(ElyID, "Start");
            }
            return r;
        }
        [WebMethod]
        public IResultData StopData(int ElyID) {
            IResultData r = ObjectFactory.GetInstance<IResultData>();
            try {
                // Mirrors StartData with 0, so UpdateEly sends isstop true.
                r = eType.IsOperability<int>(0, ElyID);
                if (r.IsSuccess) {
                    EtypeModel Model = new EtypeModel();
                    IHashObject detail = new EtypeBLL().GetDetailData(ElyID);
                    Model.ElyID = ElyID;
                    Model.ElyCode = detail["ElyCode"].ToString();
                    Model.ElyName = detail["ElyName"].ToString();
                    Model.Spell = detail["Spell"].ToString();
                    Model.Remark = detail["Remark"].ToString();
                    Model.Tel = detail["Tel"].ToString();
                    Model.Stt = 0;
                    UpdateEly(Model, 0);
                }
            } catch {
                r = eType.IsOperability<int>(0, ElyID);
            }
            if (r.IsSuccess) {
                WriteOperatedRecord(ElyID, "Stop");
            }
            return r;
        }
        protected override int GetMenuId() {
            return 2514;
        }
        /// <summary>
        /// Type 1 sends isdelete true and any other value sends false; Stt 0 sends isstop true.
        /// CallApi exceptions are caught and dropped, so the local change stands and DealStatus is
        /// not called for that id.
        /// </summary>
        public void UpdateEly(EtypeModel Model, int Type) {
            if (EShopZT.DBName != SessionManager.DBName || !EShopZT.IsBindCompany()) { return; }
            EtypeUp callAPI = new EtypeUp();
            EtypeUpEntity entity = new EtypeUpEntity() { typeid = Model.ElyID.ToString(), usercode = Model.ElyCode, fullname = Model.ElyName, comment = Model.Remark, phone = Model.Tel, namepy = Model.Spell, isdelete = Type == 1, isstop = Model.Stt == 0 ? true : false }; ;
            List<EtypeUpEntity> content = new List<EtypeUpEntity>();
            content.Add(entity);
            try {
                ApiResult apiResult = callAPI.CallApi(content);
                if (apiResult.P_Code == ProcessCode.CommonSuccess) { ChangeUpdateStatus(Model.ElyID); }
            } catch {
            }
        }
        /// <summary>
        /// The overload without an id follows the bulk push in UpdateImportEly; the int overload
        /// follows a single push in UpdateEly.
        /// </summary>
        private void ChangeUpdateStatus() {
            EtypeBLL bll = new EtypeBLL();
            bll.DealStatus();
        }
        private void ChangeUpdateStatus(int ElyID) {
            EtypeBLL bll = new EtypeBLL();
            bll.DealStatus(ElyID);
        }
        [WebMethod]
        public void UpdateImportEly() {
            // Sends every row from GetUpdateData in one call and marks status only when that whole
            // call succeeds.
            if (EShopZT.DBName != SessionManager.DBName || !EShopZT.IsBindCompany()) { return; }
            DataTable dt = new EtypeBLL().GetUpdateData();
            EtypeUp callAPI = new EtypeUp();
            List<EtypeUpEntity> content = ConvertEtypeEntity(dt);
            try {
                ApiResult apiResult = callAPI.CallApi(content);
                if (apiResult.P_Code == ProcessCode.CommonSuccess) { ChangeUpdateStatus(); }
            } catch {

            }
        }
        private List<EtypeUpEntity> ConvertEtypeEntity(DataTable data) {
            List<EtypeUpEntity> list = new List<EtypeUpEntity>();
            foreach (DataRow dr in data.Rows) {
                EtypeUpEntity entity = new EtypeUpEntity();
                entity.typeid = dr["ElyID"].ToString();
                entity.usercode = dr["ElyCode"].ToString();
                entity.fullname = dr["ElyName"].ToString();
                entity.phone = dr["Tel"].ToString();
                entity.comment = dr["Remark"].ToString();
                entity.namepy = dr["Spell"].ToString();
                entity.isdelete = false;
                // Stt "1" gives isstop false; any other value, including DBNull's empty text,
                // gives isstop true.
                entity.isstop = dr["Stt"].ToString() == "1" ? false : true; ;
                list.Add(entity);
            }
            return list;
        }
        /// <summary>
        /// 写入操作日志
        /// </summary>
        /// <param name="etypeid"></param>
        private void WriteOperatedRecord(int etypeid, string OperateType) {
            EtypeBLL bll = new EtypeBLL();
            BaseOperatedRecordModel OperatedRecordModel = new BaseOperatedRecordModel();
            OperatedRecordModel.IfParentClass = 0;
            OperatedRecordModel.BaseInfoID = etypeid;
            OperatedRecordModel.OperateType = OperateType;
            OperatedRecordModel.BaseType = "E";
            bll.WriteOperatedRecord(OperatedRecordModel);
        }
    }
}
