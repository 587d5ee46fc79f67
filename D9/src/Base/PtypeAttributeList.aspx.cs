/*
 * Serves the list page for the two product attributes, color and the second attribute, and keeps
 * an online-shop copy of their values in step through the SDK property-value API. Initialize picks
 * the attribute from the type parameter, stores it in the session-backed Type, and puts the grid
 * data and captions in the page context. DeleteData asks the shop to drop the value through
 * UpdatePpt and deletes locally only when that reports success. UpdateImportPpt pushes every value
 * the business layer returns for Type up to the shop. Shop calls run only when the shop database
 * matches the session's and a company is bound.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using D9.BLL.BaseInfo;
using Galbenia.Web.Script.UI;
 
using D9.Model.BaseInfo;
using D9.BLL.OSMgt;
using D9.BLL;
using D9.Interface.BLL;
using D9.Interface.Model;
using MyGJP.SDK;
using MyGJP.SDK.InterfaceEntity;
using MyGJP.SDK.InterfaceHandle;
using System.Collections;
using StructureMap;
namespace D9.Base
{
       [Galbenia.Web.Script.NeedLogin]
    public   class PtypeAttributeList : Page
    {
           /// <summary>
           /// Set by Initialize from the page's type parameter: 1 for color, 2 for anything else.
           /// UpdateImportPpt and ConvertPptEntity read it as the PropID. It is kept in the user's
           /// session, as each web method call runs on a new page object.
           /// </summary>
           private int Type
           {
               get { return Session["PtypeAttributeList.Type"] as int? ?? 0; }
               set { Session["PtypeAttributeList.Type"] = value; }
           }
        public override void  Initialize()
        {
            base.Initialize();
            // Any value other than color selects the second attribute, both for Type and for the
            // configured name read below.
            string type = pageParams["type"].ToString();
            Type = type == "color" ? 1 : 2;
            String pptName = "";
            if (type == "color")
            {
                pptName = D9.BLL.SysSet.ConfigData.GeteValue<String>(D9.Model.ConfigKey.Ppt1Name, "属性一", null);
            }
            else
            {
                pptName = D9.BLL.SysSet.ConfigData.GeteValue<String>(D9.Model.ConfigKey.Ppt2Name, "属性二", null);
            }
           
            IHashObject obj = new HashObject();
            obj["type"] = type;
            // The grid query receives the raw type string, not the numeric Type.
            Context["GridDataSource"] = BaseManager.CreateInstall<PtypeAttributeModel>(BaseInfoType.PtypeAttributeListBLL).PageDataSource<Galbenia.Web.Script.IHashObject>(obj);
            Context["caption"] = pptName + "信息";
            Context["lable"] = string.Format("【{0}】信息", pptName);
            Context["PptName"] = pptName;
            Context["DefaultWidth"] = Context.GetClientWidth(1000);
            Context["DefaultHeight"] = Context.GetClientHeight(700);
        }

        [WebMethod]
        public IResultData CheckDeleteData(IHashObject obj)
        {
            
            PtypeAttributeModel model = new PtypeAttributeModel();
          
            model.Type= obj.GetValue<string>("type");
            // The value id comes from PPt1ID for color and PPt2ID otherwise, and is 0 when absent;
            // DeleteData reads it the same way.
            model.PptID = model.Type == "color" ? obj.GetValue<int>("PPt1ID", 0) : obj.GetValue<int>("PPt2ID", 0);
            var result = StructureMap.ObjectFactory.GetInstance<IResultData>();
            return PtypeAttributeListBLL.CheckDeleteData(model);
        }

        [WebMethod]
        public IResultData DeleteData(IHashObject obj)
        {
            PtypeAttributeModel model = new PtypeAttributeModel();
            model.Type = obj.GetValue<string>("type");
            model.PptID = model.Type == "color" ? obj.GetValue<int>("PPt1ID", 0) : obj.GetValue<int>("PPt2ID", 0);
            IAction<PtypeAttributeModel> ppt = BaseManager.CreateInstall<PtypeAttributeModel>(BaseInfoType.PtypeAttributeListBLL);
            // Without a matching shop database or a bound company, the value is deleted locally
            // with no shop call.
            if (EShopZT.DBName != SessionManager.DBName || EShopZT.IsBindCompany()==false)
            {
                return ppt.Delete(model);
            }
            var data = StructureMap.ObjectFactory.GetInstance<IResultData>();
            // The shop delete runs before the local one, so a shop refusal returns early and
            // leaves the local record untouched.
            UpdatePpt(data,model);
            if (!data.IsSuccess)
            {
                return data;
            }
            else
            {
                data = ppt.Delete(model);
            }
            return data;
        }
        private void UpdatePpt(IResultData data,PtypeAttributeModel model)
        {
            if (EShopZT.DBName != SessionManager.DBName || EShopZT.IsBindCompany() == false)
            {
                return;
            }
            try
            {
                PropValueUpHandle propValue = new PropValueUpHandle();
                List<PropValueUpEntity> list = new List<PropValueUpEntity>();
                // DeleteData sets only Type and PptID on the model, so Code, Name and Remark are
                // sent with whatever the model holds for them.
                PropValueUpEntity propValueUpEntity = new PropValueUpEntity
                {
                    PptID = model.PptID,
                    PptNo = model.Code,
                    PropID = model.Type == "color" ? 1 : 2,
                    Value = model.Name,
                    Remark = model.Remark,
                    IsDelete =true
                };
                list.Add(propValueUpEntity);
                ApiResult result = propValue.CallApi(list);
                ArrayList array = result.ResultData.GetValue<ArrayList>("results");
                // An empty results list counts as a refusal, the same as a process code other than
                // Normal.
                if (result.P_Code != ProcessCode.Normal || array.Count == 0)
                {
                    data.IsSuccess = false;
                    data.CustomData = "属性已经在网店上使用，不能删除";
                }
                else
                {
                    data.IsSuccess = true;
                }
            }
            catch
            {
                data.IsSuccess = true;
            }
        }
        /// <summary>
        /// 更新属性
        /// </summary>
        [WebMethod]
        public void UpdateImportPpt()
        {
            if (EShopZT.DBName != SessionManager.DBName || EShopZT.IsBindCompany() == false)
            {
                return ;
            }
            // Type is read from the session, so it is 0 unless Initialize has run earlier in the
            // same session.
            var dt = new PtypeAttributeListBLL().GetUpdateData(Type);
            PropValueUpHandle propValue = new PropValueUpHandle();
            var List = ConvertPptEntity(dt);
            // Upload failures are discarded and the method returns nothing, so the client gets the
            // same response either way.
            try
            {
                propValue.CallApi(List);
            }
            catch
            { 
            }
               
        }
        private List<PropValueUpEntity> ConvertPptEntity(System.Data.DataTable dt)
        {
            List<PropValueUpEntity> List = new List<PropValueUpEntity>();
            // Each row must have PptID, PptNo, Value and Remark columns; PptID is parsed from its
            // text, so a non-numeric value throws.
            foreach (System.Data.DataRow dr in dt.Rows)
            {
                PropValueUpEntity entity = new PropValueUpEntity();
                entity.PropID = Type;
                entity.PptID = Convert.ToInt32(dr["PptID"].ToString());
                entity.PptNo = dr["PptNo"].ToString();
                entity.Value = dr["Value"].ToString();
                // IsDelete false sends these rows as updates, unlike the single delete entry that
                // UpdatePpt sends.
                entity.IsDelete = false;
                entity.Remark = dr["Remark"].ToString();
                List.Add(entity);
            }
            return List;
        }

    }
}
