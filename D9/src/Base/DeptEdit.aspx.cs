/*
 * Backs a department edit page. Init turns page parameters into view flags. SaveData builds a
 * DeptModel from client fields, then calls Update when editType is "Modify" and Add otherwise.
 * After a successful save it writes an operation record tagged with base type "D" and the edit
 * type. That record uses the posted department ID or, for a new department, an ID obtained from
 * DeptBLL.GetNewTypeID.
 */
using System;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using D9.BLL.BaseInfo;
using D9.Model.BaseInfo;
using D9.BLL.BaseInfo.Dept;
using D9.Interface.BLL;
using D9.Interface.Model;

namespace D9.Base
{
    [NeedLogin]
    public class DeptEdit : BasePageParent
    {
        private IBaseInfo<DeptModel> entity = BaseManager.CreateInstall<DeptModel>(BaseInfoType.DeptBLL);

        #region 页面初始化

        public override void Initialize()
        {
            base.Initialize();
            Init();

        }
        #endregion

        internal void Init()
        {
            string editType = pageParams.ContainsKey("editType") ? pageParams["editType"].ToString() : "";
            Context["PathVisible"] = editType == "Modify";
            // The flag defaults to true when no limit parameter is sent, because the fallback is
            // the boxed integer 1; a sent value must be convertible by Convert.ToBoolean.
            Context["Enable"] = Convert.ToBoolean(pageParams.ContainsKey("limit") ? pageParams["limit"] : (Object)1);
            Context["obj"] = pageParams;
        }

        #region AJAX功能

        [WebMethod]
        public IResultData SaveData(HashObject obj)
        {
            var response = new DeptModel();
            response.DeptCode = obj.GetValue<string>("deptCode");
            response.DeptName = obj.GetValue<string>("deptName");
            response.DeptAbbName = obj.GetValue<string>("deptAbbName");
            response.Spell = obj.GetValue<string>("spell");
            response.Remark = obj.GetValue<string>("remark");
            response.ParID = obj.GetValue<int>("parID");
            //响应返回
            IResultData rData;
            if (obj.GetValue<string>("editType") == "Modify")
            {
                response.DeptID = obj.GetValue<int>("deptID");
                rData = entity.Update(response);
            }
            else
            {
                rData = entity.Add(response);
            }
            if (rData.IsSuccess)
            {
                BaseOperatedRecordModel record = new BaseOperatedRecordModel();
                DeptBLL entiry = new DeptBLL();
                // A posted deptID of 0, as on an add, means the ID is looked up through
                // GetNewTypeID with the column and table names; any other value is recorded as is.
                int id = obj.GetValue<int>("deptID") == 0 ? entiry.GetNewTypeID("DeptID", "BD_Dept") : obj.GetValue<int>("deptID");
                record.IfParentClass = 0;
                record.BaseInfoID = id;
                record.OperateType = obj.GetValue<string>("editType");
                record.BaseType = "D";
                entiry.WriteOperatedRecord(record);
            }
            return rData;
        }

        protected override int GetMenuId()
        {
            return 2513;
        }
        #endregion
    }
}
