/*
 * Drives the page for creating or editing an attribute group and, for a bound online store, pushes
 * the affected goods to that store before saving. InitForm fills the grids and form from
 * AttributeGroupBLL according to the New or edit mode. Save adds new groups directly. For edits on
 * a bound database, it first uploads goods built from the submitted attribute lists through
 * UpLaodGoodsNew, and only on success updates the group; otherwise it sends the stored goods data
 * again through UpLaodGoods. Both upload methods send goods in batches of 20 and collect failing
 * goods names into the result message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Collections;
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.Interface.BLL;
using D9.BLL.BaseInfo;
using D9.Interface.Model;
using D9.Common;
using MyGJP.SDK.InterfaceHandle;
using System.Linq.Expressions;
using MyGJP.SDK.InterfaceEntity;
using PtypeEntity = MyGJP.SDK.InterfaceEntity.PtypeEntity;
using PtypeProps = MyGJP.SDK.InterfaceEntity.PtypeProps;
using D9.BLL.OSMgt;
using D9.OSMgt;
using Newtonsoft.Json;
using D9.Model.BaseInfo;
using D9.Model.OSMgt;
using MyGJP.SDK;


namespace D9.Base
{
    [Galbenia.Web.Script.NeedLogin]
    public class AttributeGroupEdit : Galbenia.Web.Script.Page
    {
        #region 基类Page

        // 当组装HTML完毕后会调用本方法
        public override void Initialize()
        {
            base.Initialize();
            InitForm();
        }
        /// <summary>
        /// 初始化表单
        /// </summary>
        private void InitForm()
        {
            // type picks the mode: exactly "New" builds a blank group, and any other value is
            // treated as an edit of the group given by PptGroupID.
            string type = pageParams["type"].ToString();
            this.Context["LabelStyle"] = D9Settings.LabelStyle;
            this.Context["Ppt1Name"] = BLL.SysSet.ConfigData.GeteValue<string>(Model.ConfigKey.BypptName1, "属性一", null);
            this.Context["Ppt2Name"] = BLL.SysSet.ConfigData.GeteValue<string>(Model.ConfigKey.BypptName2, "属性二", null);
            // Exposes to the template the operator's limit for the key passed to GetLimit.
            this.Context["AttributeSetLimit"] = BLL.Login.OperatorLimit.GetLimit(1130010);
            // PptGroupID is required in both modes; a missing or non-numeric value throws before
            // any grid data is loaded.
            int pptGroupID = Convert.ToInt32(pageParams["PptGroupID"].ToString());
            IHashObject formData = new HashObject();
            // obj becomes the form's data source. It always carries the group ID, and in edit mode
            // it also gets the name and remark taken from the page parameters, not from the
            // database.
            IHashObject obj = new HashObject();
            obj["PptGroupID"] = pptGroupID;
            if (type == "New")//新建
            {
                formData = new AttributeGroupBLL().GetFormData(pptGroupID, type);
                this.Context["ColorGridDataSource"] = formData.GetValue<DataTable>("ColorData");
                this.Context["SizeGridDataSource"] = formData.GetValue<DataTable>("SizeData");
                // In New mode the group grid gets no data, while the two attribute grids still get
                // the lists returned by GetFormData.
                this.Context["GroupGridDataSource"] = null;
                this.Context["FormDataSource"] = obj;

                this.Context["Title"] = "新建组属性";
            }
            else//修改
            {
                formData = new AttributeGroupBLL().GetFormData(pptGroupID, type);
                this.Context["ColorGridDataSource"] = formData.GetValue<DataTable>("ColorData");
                this.Context["SizeGridDataSource"] = formData.GetValue<DataTable>("SizeData");
                this.Context["GroupGridDataSource"] = formData.GetValue<DataTable>("GroupData");
                obj["GroupName"] = pageParams["GroupName"].ToString();
                obj["RemarkGroup"] = pageParams["RemarkGroup"].ToString();
                this.Context["FormDataSource"] = obj;
                this.Context["Title"] = "修改组属性";
            }
        }
        #endregion

        #region 自定义

        /// <summary>
        /// 属性一查询
        /// </summary>
        /// <param name="queryInfo"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public DataTable FindColorData(string queryInfo)
        {
            // Ajax search for the first attribute list; queryInfo is passed unchanged to
            // AttributeGroupBLL, which builds the table.
            return new AttributeGroupBLL().FindColorData(queryInfo);
        }
        /// <summary>
        /// 属性二查询
        /// </summary>
        /// <param name="queryInfo"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public DataTable FindSizeData(string queryInfo)
        {
            // Ajax search for the second attribute list, passed straight to AttributeGroupBLL like
            // FindColorData.
            return new AttributeGroupBLL().FindSizeData(queryInfo);
        }
        /// <summary>
        /// 保存属性组
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public IResultData Save(AttributeGroupModel model, IList colorData, IList sizeData)
        {
            // New groups are added locally without any upload to the online store.
            if (model.Type == "New")
            {
                return attributeGroup.Add(model);
            }
            else
            {
                IResultData result = new ResultData();
                //已绑定网店时，同时更新前置系统的商品信息
                if (D9.BLL.OSMgt.EShopZT.DBName == D9.BLL.SessionManager.DBName &&
                    D9.BLL.OSMgt.EShopZT.IsBindCompany() && model.modifyFlag)
                {

                    // The upload step runs only when the store's database is the current session
                    // database, a company is bound and the model is flagged as modified. IsSuccess
                    // is set first because UpLaodGoodsNew returns this same object unchanged when
                    // there are no goods or every batch succeeds, so the flag it already holds
                    // becomes the outcome.
                    result.IsSuccess = true;
                    result = UpLaodGoodsNew(model.PptGroupID, result, colorData, sizeData);
                    if (result.IsSuccess)
                    {
                        //先做商品 后做自定义属性组，如果商品做失败了就不做自定义属性组了。
                        result = attributeGroup.Update(model);
                        // The goods relationship is saved right after Update whatever Update
                        // returned, and its own result is discarded, so result reflects Update
                        // only.
                        new AttributeGroupBLL().SaveGoodsRelationship(model.PptGroupID);
                    }
                    else
                    {
                        // When the new data is rejected, the group is not updated and the goods
                        // held in the database are sent again. The same result object is passed
                        // in, with IsSuccess already false and the first error text, which this
                        // call keeps unless one of its own batches fails and overwrites
                        // CustomData.
                        result = UpLaodGoods(model.PptGroupID, result);
                    }
                }
                else
                {
                    // Without a bound store, or when the model is not flagged as modified, only
                    // the local group is updated.
                    result = attributeGroup.Update(model);
                }
                return result;
            }
        }



        /// <summary>
        /// Sends the group's goods as stored locally, in batches of 20, and reports failures on re.
        /// It returns re as given when there is nothing to send or every batch succeeds. A failed
        /// intermediate batch marks the result failed, but sending continues with the next batch,
        /// and later successes do not clear the flag.
        /// </summary>
        private IResultData UpLaodGoods(int pptGroupID, IResultData re)
        {

            IResultData result = re;
            PtypeUpNew upLoadGoods = new PtypeUpNew();
            List<PtypeEntity> data = ConvertPtypeEntity(pptGroupID);//转数据
            if (data.Count == 0)
            {
                return result;
            }
            List<PtypeEntity> submitData = new List<PtypeEntity>();

            // index counts goods in the current batch. Example: 45 goods give calls with 20, 20
            // and then 5 goods, while exactly 40 goods leave the list empty and skip the final
            // call.
            int index = 0;
            // error is built once and appended to by every failing batch, so names from several
            // batches can end up in one message.
            string error = "属性组修改失败。\n失败原因：";
            foreach (var d in data)
            {
                submitData.Add(d);
                index++;
                if (index == 20)
                {
                    ApiResult res1 = upLoadGoods.CallApi(submitData);
                    // Inside the loop only the process code is checked, so a success code with a
                    // non-empty response list still passes for that batch.
                    if (res1.P_Code != ProcessCode.Success)
                    {
                        result.IsSuccess = false;
                        if (res1.ResultData == null)
                        {
                            result.CustomData = "属性组修改失败！\n失败原因：" + res1.ErrorMsg;
                        }
                        else
                        {
                            ArrayList ro = res1.ResultData.GetValue<ArrayList>("PtypeResponseList", null);
                            int number = 0;
                            // At most two response entries are examined. Entries with a nonzero
                            // code add their full name, and reaching the second entry appends the
                            // trailing note and stops.
                            foreach (IHashObject item in ro)
                            {
                                if (item.GetValue<int>("code", 0) != 0)
                                {
                                    error += item.GetValue<string>("fullname", "") + "；";

                                }
                                number++;
                                if (number == 2)//自定义属性组中有商品被使用
                                {
                                    error += "\n等商品信息属性被使用";
                                    break;
                                }
                            }
                            result.CustomData = error;
                        }
                    }
                    // The batch is reset after each call, whether that call succeeded or not.
                    submitData = new List<PtypeEntity>();
                    index = 0;
                }
            }
            if (submitData.Count == 0)
            {
                return result;
            }
            ApiResult res2 = upLoadGoods.CallApi(submitData);
            // The final batch fails on either a bad process code or any entry in
            // PtypeResponseList. Its message then ends with the note after up to two names.
            if (res2.P_Code != ProcessCode.Success
                || res2.ResultData.GetValue<ArrayList>("PtypeResponseList", null).Count > 0)
            {
                result.IsSuccess = false;
                if (res2.P_Code != ProcessCode.Success)
                {
                    result.CustomData = "属性组修改失败！\n失败原因：" + res2.ErrorMsg;
                }
                else
                {
                    ArrayList ro = res2.ResultData.GetValue<ArrayList>("PtypeResponseList", null);
                    int number = 0;
                    foreach (IHashObject item in ro)
                    {
                        if (item.GetValue<int>("code", 0) != 0)
                        {
                            error += item.GetValue<string>("fullname", "") + "；";

                        }
                        number++;
                        if (number == 2)//自定义属性组中有商品被使用
                        {
                            break;
                        }
                    }
                    error += "\n等商品信息属性被使用！";
                    result.CustomData = error;
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the same batching as UpLaodGoods, but the goods carry the attribute lists submitted
        /// from the page. Every batch, not only the last, fails when PtypeResponseList has any
        /// entry. The first failing batch returns at once, so no later batch is sent.
        /// </summary>
        private IResultData UpLaodGoodsNew(int pptGroupID, IResultData re, IList colorData, IList sezeData)
        {

            IResultData result = re;
            PtypeUpNew upLoadGoods = new PtypeUpNew();
            List<PtypeEntity> data = ConvertPtypeNewEntity(pptGroupID, colorData, sezeData);//转数据
            if (data.Count == 0)
            {
                return result;
            }
            List<PtypeEntity> submitData = new List<PtypeEntity>();

            int index = 0;
            string error = "属性组修改失败。\n失败原因：";
            foreach (var d in data)
            {
                submitData.Add(d);
                index++;
                if (index == 20)
                {
                    ApiResult res1 = upLoadGoods.CallApi(submitData);
                    if (res1.P_Code != ProcessCode.Success
                        || res1.ResultData.GetValue<ArrayList>("PtypeResponseList", null).Count > 0)
                    {
                        result.IsSuccess = false;
                        if (res1.ResultData == null)
                        {
                            result.CustomData = "属性组修改失败！\n失败原因：" + res1.ErrorMsg;
                        }
                        else
                        {
                            ArrayList ro = res1.ResultData.GetValue<ArrayList>("PtypeResponseList", null);
                            int number = 0;
                            foreach (IHashObject item in ro)
                            {
                                if (item.GetValue<int>("code", 0) != 0)
                                {
                                    error += item.GetValue<string>("fullname", "") + "；";

                                }
                                number++;
                                if (number == 2)//自定义属性组中有商品被使用
                                {
                                    break;
                                }
                            }
                            error += "\n等商品信息属性被使用！";
                            result.CustomData = error;
                        }
                        // Returning here stops further uploads, and Save then falls back to
                        // UpLaodGoods.
                        return result;
                    }
                    else
                    {
                        // Only a successful batch resets the list, since a failed one has already
                        // returned.
                        submitData = new List<PtypeEntity>();
                        index = 0;
                    }
                }
            }
            if (submitData.Count == 0)
            {
                return result;
            }
            ApiResult res2 = upLoadGoods.CallApi(submitData);
            if (res2.P_Code != ProcessCode.Success
                || res2.ResultData.GetValue<ArrayList>("PtypeResponseList", null).Count > 0)
            {
                result.IsSuccess = false;
                // Without response data the message takes ErrorMsg; otherwise up to two failing
                // goods names are listed.
                if (res2.ResultData == null)
                {
                    result.CustomData = "属性组修改失败！\n失败原因：" + res2.ErrorMsg;
                }
                else
                {
                    ArrayList ro = res2.ResultData.GetValue<ArrayList>("PtypeResponseList", null);
                    int number = 0;
                    foreach (IHashObject item in ro)
                    {
                        if (item.GetValue<int>("code", 0) != 0)
                        {
                            error += item.GetValue<string>("fullname", "") + "；";

                        }
                        number++;
                        if (number == 2)//自定义属性组中有商品被使用
                        {
                            error += "\n等商品信息属性被使用";
                            break;
                        }
                    }
                    result.CustomData = error;
                }
            }

            return result;
        }

        /// <summary>
        /// Builds one PtypeEntity per row of getGoodsDetail for the group, using the stored
        /// attribute values as the SKU list. Extra units and SKUs are added only when the
        /// MerchantCodeRule setting is 2.
        /// </summary>
        private List<PtypeEntity> ConvertPtypeEntity(int pptGroupID)
        {
            DataTable dt = new AttributeGroupBLL().getGoodsDetail(pptGroupID);
            // priceType holds the MerchantCodeRule config value, defaulting to 0, and is also sent
            // as xcodetype.
            int priceType = OSConfigData.GeteValue<int>(OSConfigKey.MerchantCodeRule, 0, null);
            List<PtypeEntity> list = new List<PtypeEntity>();//商品列表
            foreach (DataRow row in dt.Rows)
            {
                //存档提交数据
                PtypeEntity entity = new PtypeEntity();
                entity.FullName = row["fullname"].ToString();//商品名称
                entity.Name = row["name"].ToString();//商品简称
                // isStop is always sent as -1, while isDelete comes from the row and must be
                // numeric.
                entity.isStop = -1;
                entity.isDelete = Convert.ToInt32(row["isdelete"].ToString());
                entity.OuterId = row["outerid"].ToString(); //外部id
                entity.UserCode = row["goodsno"].ToString(); //编码
                entity.Price = row["price"].ToString();//零售价
                entity.Area = row["area"].ToString();//产地
                entity.Type = row["type"].ToString();//类别：生鲜或者非生鲜
                entity.Standard = row["standard"].ToString();//规格
                entity.weight = row["Weight"].ToString();    //档口重量
                entity.parouterid = row["parouterid"].ToString();//父级货品的外部ID编号
                entity.Unit = row["unit"] == null ? "" : row["unit"].ToString();
                entity.barcode = row["BarCode"] == null ? "" : row["BarCode"].ToString();
                entity.xcodetype = priceType.ToString();

                //上传计量单位
                List<PtypeUnits> priceList = new List<PtypeUnits>();
                // The base unit always comes first, with rate 1 and the row's own barcode and
                // price.
                PtypeUnits units = new PtypeUnits();
                units.unit = row["unit"].ToString();
                units.unitrate = "1";
                units.barcode = row["BarCode"].ToString();
                units.price = row["price"].ToString();
                priceList.Add(units);

                if (priceType == 2)
                {
                    if (row["unit1"] != null && !string.IsNullOrEmpty(row["unit1"].ToString()))
                    {
                        units = new PtypeUnits();
                        units.unit = row["unit1"].ToString();
                        units.unitrate = row["unitrate1"].ToString();
                        units.barcode = row["BarCode1"] == null ? "" : row["BarCode1"].ToString();
                        units.price = row["price1"] == null ? "0" : row["price1"].ToString();
                        priceList.Add(units);
                    }
                    // unit2 is added only when unit1 is also present, so a goods item gets one,
                    // two or three units. Example: unit1 empty and unit2 set still yields only the
                    // base unit.
                    if (row["unit1"] != null && !string.IsNullOrEmpty(row["unit1"].ToString()) && row["unit2"] != null && !string.IsNullOrEmpty(row["unit2"].ToString()))
                    {
                        units = new PtypeUnits();
                        units.unit = row["unit2"].ToString();
                        units.unitrate = row["unitrate2"].ToString();
                        units.barcode = row["BarCode2"] == null ? "" : row["BarCode2"].ToString();
                        units.price = row["price2"] == null ? "0" : row["price2"].ToString();
                        priceList.Add(units);
                    }

                }
                entity.Units = priceList;

                //上传商品属性
                List<PtypeProps> skuData = new List<PtypeProps>();
                if (priceType == 2)
                {
                    IHashObject attirHobj = new HashObject();
                    // Stored attributes are looked up by the goods outer ID, with isdelete 1 and
                    // -1 passed to GetAttribute as they stand.
                    attirHobj["outerid"] = row["OuterId"].ToString();
                    attirHobj["isdelete"] = 1;
                    var attirResult = new PtypeUpLoadList().GetAttribute(attirHobj, -1);
                    foreach (IHashObject item in attirResult)
                    {
                        PtypeProps attribute = new PtypeProps();
                        attribute.IsDelete = Convert.ToInt32(item["isdelete"].ToString());
                        attribute.OuterId = item["skuouterid"].ToString();
                        attribute.SkuName = item["propname"].ToString();//同一个skuid必须名称相同
                        attribute.BarCode = item["BarCode"].ToString();
                        attribute.proptype = item["propType"].ToString();
                        skuData.Add(attribute);
                    }
                }
                entity.Skus = skuData;
                list.Add(entity);
            }
            return list;
        }

        /// <summary>
        /// Works like ConvertPtypeEntity, but the SKU list comes from colorData and sizeData
        /// submitted with Save instead of the stored attributes. Every goods row gets the same SKU
        /// list: first-attribute entries with proptype 1, then second-attribute entries with
        /// proptype 2, all marked not deleted. Example: 3 first and 2 second values give 5 SKUs per
        /// goods item, and there are none when MerchantCodeRule is not 2.
        /// </summary>
        private List<PtypeEntity> ConvertPtypeNewEntity(int pptGroupID, IList colorData, IList sizeData)
        {
            DataTable dt = new AttributeGroupBLL().getGoodsDetail(pptGroupID);
            int priceType = OSConfigData.GeteValue<int>(OSConfigKey.MerchantCodeRule, 0, null);
            List<PtypeEntity> list = new List<PtypeEntity>();//商品列表
            foreach (DataRow row in dt.Rows)
            {
                //存档提交数据
                PtypeEntity entity = new PtypeEntity();
                entity.FullName = row["fullname"].ToString();//商品名称
                entity.Name = row["name"].ToString();//商品简称
                entity.isStop = -1;
                entity.isDelete = Convert.ToInt32(row["isdelete"].ToString());
                entity.OuterId = row["outerid"].ToString(); //外部id
                entity.UserCode = row["goodsno"].ToString(); //编码
                entity.Price = row["price"].ToString();//零售价
                entity.Area = row["area"].ToString();//产地
                entity.Type = row["type"].ToString();//类别：生鲜或者非生鲜
                entity.Standard = row["standard"].ToString();//规格
                entity.weight = row["Weight"].ToString();    //档口重量
                entity.parouterid = row["parouterid"].ToString();//父级货品的外部ID编号
                entity.Unit = row["unit"] == null ? "" : row["unit"].ToString();
                entity.barcode = row["BarCode"] == null ? "" : row["BarCode"].ToString();
                entity.xcodetype = priceType.ToString();

                //上传计量单位
                List<PtypeUnits> priceList = new List<PtypeUnits>();
                PtypeUnits units = new PtypeUnits();
                units.unit = row["unit"].ToString();
                units.unitrate = "1";
                units.barcode = row["BarCode"].ToString();
                units.price = row["price"].ToString();
                priceList.Add(units);

                if (priceType == 2)
                {
                    if (row["unit1"] != null && !string.IsNullOrEmpty(row["unit1"].ToString()))
                    {
                        units = new PtypeUnits();
                        units.unit = row["unit1"].ToString();
                        units.unitrate = row["unitrate1"].ToString();
                        units.barcode = row["BarCode1"] == null ? "" : row["BarCode1"].ToString();
                        units.price = row["price1"] == null ? "0" : row["price1"].ToString();
                        priceList.Add(units);
                    }
                    if (row["unit1"] != null && !string.IsNullOrEmpty(row["unit1"].ToString()) && row["unit2"] != null && !string.IsNullOrEmpty(row["unit2"].ToString()))
                    {
                        units = new PtypeUnits();
                        units.unit = row["unit2"].ToString();
                        units.unitrate = row["unitrate2"].ToString();
                        units.barcode = row["BarCode2"] == null ? "" : row["BarCode2"].ToString();
                        units.price = row["price2"] == null ? "0" : row["price2"].ToString();
                        priceList.Add(units);
                    }

                }
                entity.Units = priceList;

                //上传商品属性
                List<PtypeProps> skuData = new List<PtypeProps>();
                if (priceType == 2)
                {
                    // Each entry must carry Ppt1ID, Value1 and Ppt1NO, which become the SKU outer
                    // ID, name and barcode.
                    foreach (IHashObject color in colorData)
                    {
                        PtypeProps attribute = new PtypeProps();
                        attribute.IsDelete = 0;
                        attribute.OuterId = color["Ppt1ID"].ToString();
                        attribute.SkuName = color["Value1"].ToString();
                        attribute.BarCode = color["Ppt1NO"].ToString();
                        attribute.proptype = "1";
                        skuData.Add(attribute);
                    }
                    // Each entry must carry Ppt2ID, Value2 and Ppt2NO, mapped the same way as the
                    // first attribute.
                    foreach (IHashObject Size in sizeData)
                    {
                        PtypeProps attribute = new PtypeProps();
                        attribute.IsDelete = 0;
                        attribute.OuterId = Size["Ppt2ID"].ToString();
                        attribute.SkuName = Size["Value2"].ToString();
                        attribute.BarCode = Size["Ppt2NO"].ToString();
                        attribute.proptype = "2";
                        skuData.Add(attribute);
                    }
                }
                entity.Skus = skuData;
                list.Add(entity);
            }
            return list;
        }

        #endregion

        /// <summary>
        /// Used by Save for Add and Update; created through BaseManager for the attribute group
        /// type with each page instance.
        /// </summary>
        IBaseInfo<AttributeGroupModel> attributeGroup = D9.BLL.BaseInfo.BaseManager.CreateInstall<AttributeGroupModel>(BaseInfoType.AttributeGroupBLL);
    }
}
