/*
 * Serves the warehouse ('K') list page. Initialize gives the page a type tree, the first grid page
 * and size values, and the Ajax methods handle deleting, enabling and stopping warehouses,
 * managing tree nodes and syncing with the remote platform SDK. Several methods first check that
 * the session database is the bound shop database (EShopZT) with a company bound, and only then
 * send changes to the platform. Local changes go through the shared ktype field. Each successful
 * delete, start or stop writes an operation record with base type "K". UpdateImportEly sends
 * pending rows and marks them dealt with only after the platform reports success.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Galbenia.Web;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using Galbenia.Task;

using D9.Common;
using D9.Interface.Model;
using System.Data;
using D9.BLL.SysConfig;
using D9.BLL;
using D9.BLL.BaseInfo;
using D9.Model.BaseInfo;
using D9.Interface.BLL;
using StructureMap;

namespace D9.Base
{
    public class KtypeList : BasePageParent
	{
        public override void Initialize()
		{
			base.Initialize();
            Context["DefaultWidth"] = Context.GetClientWidth(1000);
            Context["DefaultHeight"] = Context.GetClientHeight(700);
            // The tree for base type "K" comes from the tree node manager's QueryData, and its
            // CustomData is handed to the page as is.
            this.Context["dataTableTree"] = (BaseManager.CreateInstall<TreeNodeManageModel>(BaseInfoType.TreeNodeManage) as IAction<TreeNodeManageModel>).QueryData<object>("K").CustomData;
            // A null argument asks for the first grid page with no filter values.
            Context["gridDataSource"] = ktype.PageDataSource<object>(null);
            // The page receives 5 as the deepest level a warehouse category may have.
            Context["typeMaxLevel"] = 5;
            Context["OperatorID"] = D9.BLL.SessionManager.UserID;
        }
        /// <summary>
        /// 调用MyGJP开发平台接口删除数据
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public D9.Interface.Model.IResultData Delete(IHashObject data)
        {
            KtypeModel model = new KtypeModel();
            // ConvertFields fills the new model from the posted hash, so WhsID, WhsName and WhsNO
            // all come from the client data.
            StringHelper.ConvertFields(data, model);
            // If the session is not the bound shop database, or no company is bound, deletion is
            // local only and nothing is sent to the platform.
            if (BLL.OSMgt.EShopZT.DBName != BLL.SessionManager.DBName || !BLL.OSMgt.EShopZT.IsBindCompany())
            {
                return ktype.Delete(model);

            }
            // The warehouse ID in text form is the typeid the platform uses to identify the
            // record.
            string cipherValue = model.WhsID.ToString();
            IResultData ret = ObjectFactory.GetInstance<IResultData>();
            string IsUsed = string.Empty;
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                task.AddParameter("@TypeID", model.WhsID);
                task.AddParameter("@Type", 'K');
                // UP_BD_CheckUsed returns one row for this ID and type 'K'. An empty first cell
                // means the warehouse is not in use, and only then is the platform asked to delete
                // it first.
                IsUsed = task.ExecuteProcedure("UP_BD_CheckUsed").Rows[0][0].ToString();
            }
            try
            {
                if (IsUsed == "")
                {
                    List<MyGJP.SDK.InterfaceEntity.KtypeUpNewEntity> lstEntity = new List<MyGJP.SDK.InterfaceEntity.KtypeUpNewEntity>();
                    MyGJP.SDK.InterfaceEntity.KtypeUpNewEntity entity = new MyGJP.SDK.InterfaceEntity.KtypeUpNewEntity();
                    entity.typeid = cipherValue;
                    entity.fullname = model.WhsName;
                    entity.usercode = model.WhsNO;
                    entity.isdelete = true;
                    lstEntity.Add(entity);
                    MyGJP.SDK.InterfaceHandle.KtypeDelete KtypeDelete = new MyGJP.SDK.InterfaceHandle.KtypeDelete();
                    MyGJP.SDK.ApiResult result = KtypeDelete.CallApi(lstEntity);
                   
                    // Local deletion happens only after the platform delete succeeds, which keeps
                    // both sides matched. Otherwise the platform's message, minus its last
                    // character, is returned and nothing is deleted locally.
                    if (result.P_Code == MyGJP.SDK.ProcessCode.Success)
                    {
                        ret = ktype.Delete(model);
                    }
                    else
                    {
                        ret.IsSuccess = false;
                        string msg = result.ResultData["msg"].ToString().Substring(0, result.ResultData["msg"].ToString().Length-1 );
                        ret.CustomData = msg;
                    }
                }
                else
                {
                    // A warehouse that is already in use is not sent to the platform, and the
                    // local Delete alone decides the result.
                    ret = ktype.Delete(model);
                }
            }
            catch
            {
                // Any exception in the platform steps falls back to a local deletion.
                ret = ktype.Delete(model);
            }
            if (ret.IsSuccess)
            {
                // IfParentClass 0 records that a warehouse, rather than a category, was deleted.
                WriteOperatedRecord(model.WhsID, "Delete", 0);
            }

            return ret;
        }

        /// <summary>
        /// 获取基础信息类型树
        /// </summary>
        /// <returns>数据</returns>
        [Galbenia.Web.Ajax.WebMethod]
        public object GetTreeData(string baseType)
        {
            // This is the same tree query Initialize makes, but for any base type, turned into the
            // tree view's script node data.
            return Galbenia.Web.Script.UI.TreeView.GetNodeScriptData((ITreeNode)(BaseManager.CreateInstall<TreeNodeManageModel>(BaseInfoType.TreeNodeManage) as IAction<TreeNodeManageModel>).QueryData<object>(baseType).CustomData);
        }
        /// <summary>
        /// 查找该类型下是否存在其他数据
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public bool CheckSon(string typeID, string baseType)
        {
            // Returns false when the category holds no warehouses. Otherwise it throws, so the
            // client gets the message as an error instead of a true result.
            if (BLL.BaseInfo.TreeNodeManage.CheckSon(typeID, baseType))
                throw new Exception("该分类下已经存在仓库基本信息，不能添加子类");
            else
                return false;
        }
        /// <summary>
        /// 删除该节点
        /// </summary>
        /// <param name="obj">包括BaseType,Leveal,Parid,TypeCode,TypeName,Typeid</param>
        [Galbenia.Web.Ajax.WebMethod]
        public D9.Interface.Model.IResultData DelNode(IHashObject obj)
        {
            var nodeManage = new TreeNodeManageModel();
            nodeManage.BaseType = obj.GetValue<string>("baseType", String.Empty);
            // A missing leveal or parid defaults to 1. typeid has no default.
            nodeManage.Leveal = obj.GetValue<int>("leveal", 1);
            nodeManage.Parid = obj.GetValue<int>("parid", 1);
            nodeManage.TypeCode = obj.GetValue<string>("typecode", String.Empty);
            nodeManage.TypeName = obj.GetValue<string>("typename", String.Empty);
            nodeManage.Typeid = obj.GetValue<int>("typeid");
            var ret = (BaseManager.CreateInstall<TreeNodeManageModel>(BaseInfoType.TreeNodeManage) as IAction<TreeNodeManageModel>).Delete(nodeManage);
            if (ret.IsSuccess)
            {
                // IfParentClass 1 records that a category node, not a warehouse, was deleted.
                WriteOperatedRecord(obj.GetValue<int>("typeid"), "Delete", 1);
            }
            return ret;
        }
        /// <summary>
        /// 获取子节点
        /// </summary>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public System.Collections.Generic.IList<CustomNode> GetChildData(long typeid)
        {
            IHashObject param = new HashObject();
            param["typeid"] = typeid;
            param["basetype"] = "K";
            // The result's Data is cast to a CustomNode list, so the manager must return children
            // in that form.
            return (IList<CustomNode>)BaseManager.CreateInstall<TreeNodeManageModel>(BaseInfoType.TreeNodeManage).QueryTypeChildData(param).Data;
        }

        /// <summary>
        /// The warehouse business object is built once per page instance and used by Initialize,
        /// Delete, Start and Stop.
        /// </summary>
        private IBaseInfo<KtypeModel> ktype = BaseManager.CreateInstall<KtypeModel>(BaseInfoType.KtypeInfo);
        /// <summary>
        /// 启用按钮点击事件
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public IResultData Start(int KTypeID)
        {
            // IsOperability with 1 enables the warehouse. Stop passes 0 for the same ID.
            var result= ktype.IsOperability(1, KTypeID);

            if (result.IsSuccess)
            {
                WriteOperatedRecord(KTypeID, "Start", 0);
            }

            return result;
        }
        /// <summary>
        /// 停用按钮点击事件
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public IResultData Stop(int KTypeID)
        {
            // A flag of 0 stops the warehouse, and a success is logged as "Stop".
            var result = ktype.IsOperability(0, KTypeID);

            if (result.IsSuccess)
            {
                WriteOperatedRecord(KTypeID, "Stop", 0);
            }
            return result;

        }

        /// <summary>
        /// 获取菜单ID
        /// </summary>
        /// <returns>菜单ID</returns>
        protected override int GetMenuId()
        {
            // The menu ID comes from the page parameters, not a constant.
            return pageParams.GetValue<int>("MenuID");
        }

        /// <summary>
        /// 判断仓库停启用
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public void IsStopKtype(IHashObject data, string strIsStop)
        {
            // Without a bound shop database and company this does nothing at all, not even
            // locally.
            if (BLL.OSMgt.EShopZT.DBName != BLL.SessionManager.DBName || !BLL.OSMgt.EShopZT.IsBindCompany())
            {
                return;

            }

            KtypeModel model = new KtypeModel();
            StringHelper.ConvertFields(data, model);

            List<MyGJP.SDK.InterfaceEntity.KtypeUpNewEntity> lstEntity = new List<MyGJP.SDK.InterfaceEntity.KtypeUpNewEntity>();
            MyGJP.SDK.InterfaceEntity.KtypeUpNewEntity entity = new MyGJP.SDK.InterfaceEntity.KtypeUpNewEntity();
            entity.typeid = model.WhsID.ToString();//数据唯一标识符
            entity.fullname = model.WhsName.ToString();
            entity.namepy = model.Spell.ToString();//拼音码
            entity.name = model.WhsAbbName.ToString();
            entity.usercode = model.WhsNO.ToString();
            entity.zip = model.PostCode.ToString();
            entity.phone = model.Tel.ToString();
            entity.comment = model.Remark.ToString();//备注
            entity.contactor = model.LinkMan.ToString();
            entity.address = model.Address.ToString();
            // A strIsStop of exactly "true" gives isstop true, and any other text gives false.
            entity.isstop = (strIsStop == "true" ? 1 : 0) == 0 ? false : true;
            lstEntity.Add(entity);

            MyGJP.SDK.InterfaceHandle.KtypeUpNew ktypeUpNew = new MyGJP.SDK.InterfaceHandle.KtypeUpNew();
            MyGJP.SDK.ApiResult result = ktypeUpNew.CallApi(lstEntity);
            // If the platform rejects a duplicate full name, the call is made once more with the
            // warehouse number appended. For example, name "Main" and number "01" become "Main01".
            // The retry's result is not read.
            if (result.ErrorMsg.Contains("仓库全名不能重复"))
            {
                entity.fullname = model.WhsName.ToString() + model.WhsNO.ToString();
                ktypeUpNew.CallApi(lstEntity);
            }
        }
        /// <summary>
        /// 仓库更新到MYGJP
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public void UpdateImportEly()
        {
            // Only the database check applies here. The company-binding check used by Delete is
            // not made.
            if (BLL.OSMgt.EShopZT.DBName != BLL.SessionManager.DBName)
            {
                return;

            }
            // GetUpdateData supplies the rows to send, and each row becomes one platform entity.
            DataTable dr = new D9.BLL.BaseInfo.KtypeInfo.KtypeInfo().GetUpdateData();

            MyGJP.SDK.InterfaceHandle.KtypeUpNew ktypeUpNew = new MyGJP.SDK.InterfaceHandle.KtypeUpNew();
            List<MyGJP.SDK.InterfaceEntity.KtypeUpNewEntity> lstEntity = ConvertEtypeEntity(dr);
            try
            {
                // Status is marked as dealt with only when the platform accepts the update. An
                // exception skips the status change and is swallowed, so the rows keep their
                // current status.
                MyGJP.SDK.ApiResult result = ktypeUpNew.CallApi(lstEntity);
                if (result.P_Code == MyGJP.SDK.ProcessCode.Success)
                {
                    ChangeUpdateStatus();
                }
            }
            catch { }
        }
        
        private void ChangeUpdateStatus()
        {
            // Marks every pending row as dealt with. This is the step that follows a successful
            // batch upload.
            new BLL.BaseInfo.KtypeInfo.KtypeInfo().DealStatus();
        }

        private void ChangeUpdateStatus(int WhsID)
        {
            // Single-warehouse form of the status change, limited to the given WhsID.
            new BLL.BaseInfo.KtypeInfo.KtypeInfo().DealStatus(WhsID);
        }

        /// <summary>
        /// Maps each row to an entity with ID, name, contact, postcode, phone and address, with
        /// isdelete false. An empty table gives an empty list.
        /// </summary>
        private List<MyGJP.SDK.InterfaceEntity.KtypeUpNewEntity> ConvertEtypeEntity(DataTable data)
        {
            List<MyGJP.SDK.InterfaceEntity.KtypeUpNewEntity> lstEntity = new List<MyGJP.SDK.InterfaceEntity.KtypeUpNewEntity>();
            foreach (DataRow dr in data.Rows)
            {
                MyGJP.SDK.InterfaceEntity.KtypeUpNewEntity entity = new MyGJP.SDK.InterfaceEntity.KtypeUpNewEntity();
                entity.typeid = dr["WhsID"].ToString();
                entity.fullname = dr["WhsName"].ToString();
                entity.contactor = dr["LinkMan"].ToString();
                entity.zip = dr["PostCode"].ToString();
                entity.phone = dr["Tel"].ToString();
                entity.address = dr["Address"].ToString();
                entity.isdelete = false;              
                lstEntity.Add(entity);
            }
            return lstEntity;
        }

        /// <summary>
        /// 写入操作记录
        /// </summary>
        /// <param name="ktypeid">仓库ID</param>
        /// <param name="OperateType">操作方式</param>
        /// <param name="IfParentClass">是否分类</param>
        private void WriteOperatedRecord(int ktypeid, string OperateType, int IfParentClass)
        {
            // Each record is tagged with base type "K". IfParentClass separates categories (1)
            // from warehouses (0), as passed by the callers.
            D9.BLL.BaseInfo.KtypeInfo.KtypeInfo t = new D9.BLL.BaseInfo.KtypeInfo.KtypeInfo();
            D9.Model.BaseInfo.BaseOperatedRecordModel model = new D9.Model.BaseInfo.BaseOperatedRecordModel();
            model.IfParentClass = IfParentClass;
            model.BaseInfoID = ktypeid;
            model.OperateType = OperateType;
            model.BaseType = "K";
            t.WriteOperatedRecord(model);
        }
        
	}

}
