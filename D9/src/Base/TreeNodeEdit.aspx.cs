/*
 * Backs the add and edit dialog for a category tree node. Initialize copies the base type, parent,
 * class name and level from the page parameters into treeNodeData, and adds code, name and id only
 * in Modify mode. SaveData adds the node when edittype is New and otherwise updates the node given
 * by typeid. It then logs the operation with the new or existing id.
 */
using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL.BaseInfo;
using D9.Interface.BLL;
using D9.Model.BaseInfo;
using Galbenia.Web.Script.UI;
using D9.Interface.Model;
namespace D9.Base
{
      [Galbenia.Web.Script.NeedLogin]
    public   class TreeNodeEdit : Galbenia.Web.Script.Page  
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["title"] = pageParams["title"].ToString();
            Context["baseType"] = pageParams["baseType"].ToString();
            Context["flag"] = pageParams["Flag"];
            var hashobj = new HashObject();
            hashobj["basetype"] = pageParams["baseType"].ToString();
            hashobj["parid"] = pageParams["parid"].ToString();
            hashobj["ClassName"] = pageParams["ClassName"].ToString();
            hashobj["Leveal"] = pageParams["Leveal"].ToString();
            // Only the exact value Modify loads existing values; any other editType leaves them
            // out.
            if (pageParams["editType"].ToString() == "Modify")
            {
                hashobj["typecode"] =  pageParams["typecode"].ToString();
                hashobj["typename"] = pageParams["typename"].ToString();
                hashobj["typeid"] = pageParams["typeid"];
                hashobj["edittype"] = pageParams["editType"].ToString();
                Context["treeNodeData"] = hashobj;
            }
            else
            {
                hashobj["edittype"] =pageParams["editType"].ToString();
                Context["treeNodeData"] = hashobj;
            }

        }
        
        [Galbenia.Web.Ajax.WebMethod]
        public IResultData SaveData(HashObject obj)
        {
            IResultData data;
            TreeNodeManageModel model = new TreeNodeManageModel();
            model.BaseType = obj.GetValue<string>("basetype", string.Empty);
            // Leveal and parid default to 1 when absent; the key here is Leveal, while
            // PtypeList.DelNode reads leveal.
            model.Leveal = obj.GetValue<int>("Leveal",1);
            model.Parid = obj.GetValue<int>("parid",1);
            model.TypeCode = obj.GetValue<string>("typecode", string.Empty);
            model.TypeName = obj.GetValue<string>("typename", string.Empty);
            
            // Any edittype other than New is handled as an update and needs typeid.
            if (obj.GetValue<string>("edittype") == "New")
            {

                data = BaseManager.CreateInstall<TreeNodeManageModel>(BaseInfoType.TreeNodeManage).Add(model);

            }
            else
            {
                model.Typeid = obj.GetValue<int>("typeid");
                data = BaseManager.CreateInstall<TreeNodeManageModel>(BaseInfoType.TreeNodeManage).Update(model);
            }

            if (data.IsSuccess)
            {
                D9.BLL.BaseInfo.TreeNodeManage BLL = new D9.BLL.BaseInfo.TreeNodeManage();
                BaseOperatedRecordModel r = new BaseOperatedRecordModel();
                // The cast runs on every success, so Data must be null or a HashObject even for
                // updates; only New reads typeid from it.
                var result = (Galbenia.Web.Script.HashObject)data.Data;
                r.IfParentClass = 1;
                r.BaseInfoID = obj.GetValue<string>("edittype") == "New" ? result.GetValue<int>("typeid") : obj.GetValue<int>("typeid");
                // The logged operation type is the raw edittype, for example New or Modify.
                r.OperateType = obj.GetValue<string>("edittype");
                r.BaseType = model.BaseType;
                BLL.WriteOperatedRecord(r);
            }

            return data;
        }
    }
}
