/*
 * Edits one value of a goods attribute. Initialize labels the form with the configured caption of
 * the color attribute or the other attribute. In Modify mode it also sends the current code, name
 * and remark back to the client. SaveData maps the posted values onto a PtypeAttributeModel and
 * adds or updates it through the PtypeAttributeListBLL handler. When the save succeeds, the
 * session database is EShopZT's and a company is bound, it also pushes the value through
 * PropValueUpHandle.
 */
using System;
using System.Collections.Generic;

using D9.Interface;
using D9.Interface.Model;
using D9.Model.BaseInfo;
using D9.BLL.BaseInfo;
using D9.BLL.OSMgt;
using Galbenia.Web;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using MyGJP.SDK.InterfaceHandle;
using MyGJP.SDK.InterfaceEntity;

namespace D9.Base
{
    [NeedLogin]
    public class PtypeAttributeEdit : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            string type = pageParams["type"].ToString();
            //处理标题
            string attribute = "";

            // Only type color uses the 颜色名称 caption; any other type uses 尺码名称. With a caption X,
            // the title becomes 商品X信息 and the labels become X名称 and X条码.
            if (type == "color")
            {
                attribute = D9.BLL.SysSet.ConfigData.GeteValue<string>(Model.ConfigKey.颜色名称, "属性一");
            }
            else
            {
                attribute = D9.BLL.SysSet.ConfigData.GeteValue<string>(Model.ConfigKey.尺码名称, "属性二");
            }

            Context["title"] = "商品" + attribute + "信息";
            Context["nameLable"] = attribute + "名称";
            Context["codeLable"] = attribute + "条码";

            // The hash carries the id, type and edit mode so the client can post them back.
            // SaveData reads them under these same keys: PptId, type and edittype.
            HashObject dataSorce = new HashObject();

            dataSorce["PptId"] = pageParams["PptID"].ToString();
            dataSorce["type"] = type;
            dataSorce["edittype"] = pageParams["edittype"].ToString();

            //如果是修改的话就传回之前的数据
            if (pageParams["edittype"].ToString() == "Modify")
            {
                dataSorce["code"] = pageParams["code"].ToString();
                dataSorce["name"] = pageParams["name"].ToString();
                dataSorce["remark"] = pageParams["remark"].ToString();
            }

            Context["AttributeDataSorce"] = dataSorce;
        }

        [WebMethod]
        public bool SaveData(IHashObject obj)
        {
            PtypeAttributeModel model = new PtypeAttributeModel();

            model.Type = obj.GetValue<string>("type", string.Empty);
            model.Code = obj.GetValue<string>("code", "");
            model.Name = obj.GetValue<string>("name", "");
            model.Remark = obj.GetValue<string>("remark", string.Empty);

            bool isSuccess = false;
            // Only edittype New adds. Every other value updates, and only the update path reads
            // PptId, with 0 as the default.
            if (obj.GetValue<string>("edittype") == "New")
            {
                isSuccess = BaseManager.CreateInstall<PtypeAttributeModel>(BaseInfoType.PtypeAttributeListBLL).Add(model).IsSuccess;
            }
            else
            {
                model.PptID = obj.GetValue<int>("PptId", 0);
                isSuccess = BaseManager.CreateInstall<PtypeAttributeModel>(BaseInfoType.PtypeAttributeListBLL).Update(model).IsSuccess;
            }
            // The sync runs only after a successful save, and only when the session database is
            // EShopZT's and IsBindCompany returns true.
            if (isSuccess && EShopZT.DBName == D9.BLL.SessionManager.DBName && EShopZT.IsBindCompany())
            {
                // Any exception from building or calling the upload is swallowed, so the returned
                // value reports only the local save.
                try
                {
                    PropValueUpHandle hander = new PropValueUpHandle();
                    List<PropValueUpEntity> dataList = new List<PropValueUpEntity>();
                    // PropID is 1 for the color type and 2 for any other. On the New path PptID
                    // was not read from the request, so the entity carries whatever the model
                    // holds after Add.
                    PropValueUpEntity entity = new PropValueUpEntity()
                    {
                        PptID = model.PptID,
                        PptNo = model.Code,
                        PropID = model.Type == "color" ? 1 : 2,
                        Value = model.Name,
                        Remark = model.Remark,
                        IsDelete = false
                    };
                    dataList.Add(entity);
                    hander.CallApi(dataList);
                }
                catch { }
            }
            return isSuccess;
        }

    }
}
