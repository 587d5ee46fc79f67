/*
 * Prepares the area add/modify form and saves area records. Initialize fills the template context
 * from the page parameters and picks add or modify mode from the "action" key. Save stores the
 * submitted model through AreaTypeBLL and, only when that succeeds, writes an operation record
 * with base type "A".
 */
using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using D9.Model.BaseInfo;
using D9.Interface.Model;
using D9.BLL.BaseInfo.BtypeInfo;
using D9.Common;

namespace D9.Base
{
    /// <summary>
    /// 区域信息新增
    /// </summary>
    [NeedLogin]
    public class AreaEdit : Page
    {
        public override void Initialize()
        {
            base.Initialize();          
            // pageParams is null when the page opens without parameters; an empty HashObject lets
            // the ContainsKey check and Context["obj"] work.
            if (pageParams == null)
            {
                pageParams = new HashObject();
            }
            bool Visible = true;
            bool Enable = true;            
            string Action = pageParams.ContainsKey("action") ? pageParams["action"].ToString() : "";
            // In modify mode the add-only parts are hidden and Enable comes from the parsed
            // "limit" value, so "False" gives false; any other action keeps both flags true.
            if (Action == "DoModify")
            {
                Visible = false;
                Enable = Convert.ToBoolean(pageParams["limit"]);

            }
            Context["Enable"] = Enable;
            Context["PathVisible"] = Action == "DoModify";
            Context["addvisible"] = Visible;
            Context["LabelStyle"] = D9Settings.LabelStyle;
            Context["obj"] = pageParams;
        }

        #region Ajax方法



        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="model"></param>
        /// <returns>保存结果，成功或者失败</returns>
        [WebMethod]
        public IResultData Save(AreaTypeModel model)
        {
            AreaTypeBLL obj = new AreaTypeBLL();

            // Add is called for new and existing models alike; afterwards AreaID == 0 is what
            // separates "New" from "Modify".
            IResultData Result = obj.Add(model);
            if (Result.IsSuccess)
            {
                BaseOperatedRecordModel BaseRecord = new BaseOperatedRecordModel();
                // A new area has no ID in the model, so it is looked up from BD_Area's AreaID
                // column; this only works after Add has inserted the row.
                int DepartID = model.AreaID == 0
                    ? obj.GetNewTypeID("AreaID", "BD_Area")
                    : model.AreaID;
                BaseRecord.IfParentClass = 0;
                BaseRecord.BaseInfoID = DepartID;
                BaseRecord.OperateType = model.AreaID == 0 ? "New" : "Modify";
                BaseRecord.BaseType = "A";
                obj.WriteOperatedRecord(BaseRecord);
            }
            return Result;
        }

        #endregion
    }
}
