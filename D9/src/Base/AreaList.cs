/*
 * Serves the area list page and its Ajax actions. Initialize puts the area tree and the first grid
 * data source into the template context. The Ajax methods return path, tree, child and state data,
 * and they start, stop or delete areas. Start, Stop and Delete write an operation record only when
 * the business call succeeds. All calls go through the shared areatype field, which is cast to
 * AreaTypeBLL for the area-specific methods.
 */
using System;
using System.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using D9.Model.BaseInfo;
using D9.Interface.Model;
using D9.BLL.BaseInfo.BtypeInfo;
using D9.Interface.BLL;
using D9.BLL.BaseInfo;
using D9.Model;
using D9.Common;
using Newtonsoft.Json;

namespace D9.Base
{
    public class AreaList : BasePageParent
    {
       
        /// <summary>
        /// Created by the BaseManager factory for each page instance; every cast to AreaTypeBLL
        /// below throws InvalidCastException if the factory returns another type.
        /// </summary>
        private IBaseInfo<AreaTypeModel> areatype = BaseManager.CreateInstall<AreaTypeModel>(BaseInfoType.AreaType);
        public override void Initialize()
        {
            base.Initialize();
                              
            Context["dataTableTree"] = ((AreaTypeBLL)areatype).GetTree();

            // The grid source is built from these two fixed parameters, so the first load always
            // uses the "tree" type with the "Next" style.
            IHashObject Params = new HashObject();
            Params["Type"] = "tree";
            Params["Style"]="Next";
            
            Context["gridDataSource"] = areatype.PageDataSource(Params);
           
        }

        #region Ajax方法

        [WebMethod]
        public string GetPath(int AreaID)
        {
            return ((AreaTypeBLL)areatype).GetPath(AreaID);
        }

        /// <summary>
        /// 获取区域树
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public object GetTree()
        {
            // Converts the same tree table that Initialize places in the context into TreeView
            // script data, so the client can rebuild the tree after a change.
            return TreeView.GetNodeScriptData(((AreaTypeBLL)areatype).GetTree());
        }

        /// <summary>
        /// 统一调用启用功能
        /// </summary>
        /// <param name="BTypeID"></param>
        /// <returns></returns>
        [WebMethod]
        public IResultData Start(int BTypeID)
        {
            // 1 enables the area and Stop passes 0; failed toggles write no operation record.
            IResultData Result = areatype.IsOperability(1, BTypeID);
            if (Result.IsSuccess)
            {
                WriteOperatedRecord(BTypeID, "Start");
            }
            return Result;
        }
        /// <summary>
        /// 统一调用停用功能
        /// </summary>
        /// <param name="BTypeID"></param>
        /// <returns></returns>
        [WebMethod]
        public IResultData Stop(int BTypeID)
        {
            IResultData Result = areatype.IsOperability(0, BTypeID);
            if (Result.IsSuccess)
            {
                WriteOperatedRecord(BTypeID, "Stop");
            }
            return Result;
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="data">ＢａｓｅＩＤ</param>
        /// <returns>成功或失败</returns>
        [WebMethod]
        public IResultData Delete(IHashObject data)
        {
            AreaTypeModel model = new AreaTypeModel();
            // ConvertFields fills the model from the posted hash. The record is logged with data's
            // own "AreaID" value, so the request must carry that key.
            StringHelper.ConvertFields(data, model);
            IResultData Result = areatype.Delete(model);
            if (Result.IsSuccess)
            {
                WriteOperatedRecord(data.GetValue<int>("AreaID"), "Delete");
            }
            return Result;
        }


        /// <summary>
        /// 获取区域子节点
        /// </summary>
        [WebMethod]
        public IHashObjectList GetChildData(long typeid)
        {
            return ((AreaTypeBLL)areatype).GetChildData(typeid);
        }

        /// <summary>
        /// 检查区域是否启用
        /// </summary>
        [WebMethod]
        public int CheckState(int TypeID)
        {
            return ((AreaTypeBLL)areatype).CheckState(TypeID);

        }
        #endregion
        override protected int GetMenuId()
        {
            return 2511;
        }
        /// <summary>
        /// Shared logger for Start, Stop and Delete. IfParentClass 0 and BaseType "A" match
        /// AreaEdit.Save, so every area operation is logged the same way. It uses a new
        /// AreaTypeBLL, not the areatype field.
        /// </summary>
        private void WriteOperatedRecord(int areaid, string OperateType)
        {
            AreaTypeBLL obj = new AreaTypeBLL();
            BaseOperatedRecordModel BaseRecord = new BaseOperatedRecordModel();
            BaseRecord.IfParentClass = 0;
            BaseRecord.BaseInfoID = areaid;
            BaseRecord.OperateType =OperateType;
            BaseRecord.BaseType = "A";
            obj.WriteOperatedRecord(BaseRecord);
        }
    }
}
