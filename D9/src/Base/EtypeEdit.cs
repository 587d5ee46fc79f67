/*
 * Backs the login-required employee edit page. Initialize turns page parameters into CtxBag flags.
 * Save adds or updates an employee, and on success pushes the record through EtypeList.UpdateEly
 * and writes an operation log entry. The other web methods pass checks and lookups straight to the
 * BLL layer.
 */
using Galbenia.Task;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using D9.BLL;
using D9.BLL.BaseInfo;
using D9.BLL.BaseInfo.Etype;
using D9.Interface.BLL;
using D9.Interface.Model;
using D9.Model.BaseInfo;
using StructureMap;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
namespace D9.Base {
    [NeedLogin]
    public class EtypeEdit : BasePageParent {
        public override void Initialize() {
            base.Initialize();
            IniForm();
        }
        private void IniForm() {
            // The cast to Dictionary allows a key test. A missing Type becomes an empty string, so
            // PathVisible is true only for Modify.
            string Type = ((Dictionary<string, object>)pageParams).ContainsKey("Type") ? pageParams["Type"].ToString() : "";
            CtxBag["PathVisible"] = Type == "Modify";
            // Without a limit key, Convert.ToBoolean(1) gives true, so the form is enabled by
            // default.
            CtxBag["Enable"] = Convert.ToBoolean(((Dictionary<string, object>)pageParams).ContainsKey("limit") ? pageParams["limit"] : 1);
            CtxBag["obj"] = pageParams;
        }
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="Model"></param>
        /// <returns></returns>
        [WebMethod]
        public IResultData Save(EtypeModel model) {
            IResultData r = ObjectFactory.GetInstance<IResultData>();
            EtypeBLL bll = new EtypeBLL();
            // New and Copy both insert and force Stt to 1; any other Type, null included, goes to
            // Update.
            if (model.Type == "New" || model.Type =="Copy") {
                model.Stt = 1;
                r = bll.Add(model);
            } else {
                r = bll.Update(model);
            }
            if (r.IsSuccess) {
                new EtypeList().UpdateEly(model, 0);
                BaseOperatedRecordModel OperatedRecordModel = new BaseOperatedRecordModel();
                // When the model's ElyID is 0, as on an insert, the id is taken from GetNewTypeID
                // on BD_Employee so the log entry gets a real id rather than 0.
                int ElyID = model.ElyID == 0 ? bll.GetNewTypeID("ElyID", "BD_Employee") : model.ElyID;
                OperatedRecordModel.IfParentClass = 0;
                OperatedRecordModel.BaseInfoID = ElyID;
                OperatedRecordModel.OperateType = model.Type == "New" || model.Type == "Copy" ? "New" : "Modify";
                OperatedRecordModel.BaseType = "E";
                bll.WriteOperatedRecord(OperatedRecordModel);
            }
            return r;
        }
        /// <summary>
        /// 是否有核算信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [WebMethod]
        public bool HasDeptData(int id) {
            return new EtypeBLL().HasDeptData(id);
        }
        /// <summary>
        /// 职员异动名称
        /// </summary>
        /// <param name="pageParam"></param>
        /// <returns></returns>
        [WebMethod, NeedSyncProxy]
        public IHashObject ExactDtype(IHashObject pageParam) {
           return  new D9.BLL.Bill.BillParentBLL().ExactDtype(pageParam);
        }
        protected override int GetMenuId() {
            return 2514;
        }
    }
}
