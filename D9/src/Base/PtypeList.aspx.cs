/*
 * Drives the product list page. Initialize fills the page context with grid data, the category
 * tree, price column names and permission flags, custom item settings and tax precision. The web
 * methods load category tree nodes on demand, delete categories, and enable, disable or delete
 * products. For shop-linked products, when the shop database matches the session's and a company
 * is bound, UpLaodGoods pushes the change to the shop first and throws on refusal, which stops the
 * local change. Each successful local change is logged through WriteOperatedRecord with base type
 * P.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using D9.BLL;
using D9.BLL.BaseInfo;
using D9.BLL.Login;
using D9.BLL.OSMgt;
using D9.BLL.SysSet;
using D9.Interface;
using D9.Interface.BLL;
using D9.Interface.Model;
using D9.Model;
using D9.Model.BaseInfo;
using MyGJP.SDK;
using MyGJP.SDK.InterfaceEntity;
using MyGJP.SDK.InterfaceHandle;
using D9.DAL;
using D9.Common;

namespace D9.Base
{
       [Galbenia.Web.Script.NeedLogin]
    public   class PtypeList : BasePageParent 
    {
        IBaseInfo<ProductModel> ptype = BaseManager.CreateInstall<ProductModel>(BaseInfoType.ProductInfo);
        public override void Initialize()
        {
            base.Initialize();
            this.IniForm();
        }

        private void IniForm()
        {
            Context["DefaultWidth"] = Context.GetClientWidth(1000);
            Context["DefaultHeight"] = Context.GetClientHeight(700);
            Context["typeMaxLevel"] = 5;
            Context["HasWhsPt"] = ConfigData.GeteValue<bool>(ConfigKey.HasWhsPt, false);
            IniPriceColumn();
            Context["dataTableTree"] = BaseManager.CreateInstall<TreeNodeManageModel>(BaseInfoType.TreeNodeManage).QueryData<object>("P").CustomData;
            IHashObject obj = new HashObject();
            obj["QueryIndex"] = -1;
            obj["QueryData"] = "";
            obj["CostMethod"] = 0;
            Context["gridDataSource"] = this.ptype.PageDataSource(obj);
            Context["CoverImportLimit"] = OperatorLimit.GetLimit(1133610);
            IDictionary<string, object> tempData = new Dictionary<string, object>();
            // Custom item names and visibility are gathered into a dictionary first, then copied
            // into the context as CustName1 to CustName5 and ShowCustomItem1 to ShowCustomItem5.
            this.CustomSettings(tempData);
            foreach (var item in tempData)
            {
                Context[item.Key] = item.Value;
            }
            NewD9Settings d9Settings = D9DitSettingsSession.GetDitSessionValue();
            Context["TaxRateDit"] = d9Settings.TaxRateDit;
            // TaxRateFillZero equals the tax rate precision when zero filling is on and 0
            // otherwise; for example, precision 4 with filling on gives 4.
            Context["TaxRateFillZero"] = d9Settings.IsDiscountZeroFill ? d9Settings.TaxRateDit : 0;

        }

        private void IniPriceColumn()
        {
            // One lookup fetches all five permissions; each is then exposed under a key made of V
            // and its id.
            var limit = OperatorLimit.GetLimit(OperatorLimit.LimitKey.jurID, 1131010, 1131110, 1131210, 1131310, 1131410);

            Context["V1131010"] = this.GetAllowLimit(limit, 1131010);
            Context["V1131110"] = this.GetAllowLimit(limit, 1131110);
            Context["V1131210"] = this.GetAllowLimit(limit, 1131210);
            Context["V1131310"] = this.GetAllowLimit(limit, 1131310);
            Context["V1131410"] = this.GetAllowLimit(limit, 1131410);
            this.GetDIYPriceLimit();
            var dtprice = new ProductInfo().GetPriceInfo();
            // One context key per price row, PriceName plus its PriceID (for example PriceName3),
            // carries that price's display name.
            foreach (DataRow dr in dtprice.Rows)
            {
                var parma = "PriceName" + dr["PriceID"].ToString();
                Context[parma] = dr["DisplayName"].ToString();

            }
        }

        private void CustomSettings(IDictionary<string, object> delValue)
        {
            IHashObjectList dt = new BillUtils().GetGoodsCustomItem();
            // Items 1 to 5 are read; Single throws if any of those ids is missing or appears more
            // than once.
            for (int i = 1; i < 6; i++)
            {
                IHashObject hs = dt.Single(r => Convert.ToInt32(r["CustItemID"]) == i);
                delValue.Add("CustName" + i.ToString(), hs["CustItemName"]);
                delValue.Add("ShowCustomItem" + i.ToString(), hs["IsShow"]);
            }
        }
        [Galbenia.Web.Ajax.WebMethod]
        public object GetTreeData(string baseType)
        {
            return Galbenia.Web.Script.UI.TreeView.GetNodeScriptData(BaseManager.CreateInstall<TreeNodeManageModel>(BaseInfoType.TreeNodeManage).QueryData<object>(baseType).CustomData as ITreeNode);
        }
        [Galbenia.Web.Ajax.WebMethod]
        public IList<CustomNode> GetChildData(long typeid)
        {
            IHashObject obj = new HashObject();
            obj["typeid"] = typeid;
            obj["basetype"] = "P";
            return BaseManager.CreateInstall<TreeNodeManageModel>(BaseInfoType.TreeNodeManage).QueryTypeChildData(obj).Data as IList<CustomNode>;
        }
        [Galbenia.Web.Ajax.WebMethod]
        public bool CheckSon(string typeID, string baseType)
        {
            // A category that already holds products cannot get child categories. The refusal
            // reaches the client as an exception, and a return of false means a child may be
            // added.
            if (BLL.BaseInfo.TreeNodeManage.CheckSon(typeID, baseType))
            {
                throw new Exception("该分类下已经存在商品基本信息，不能添加子类");
            }
            return false;
        }

        [Galbenia.Web.Ajax.WebMethod]
        public IResultData DelNode(IHashObject obj)
        {
            TreeNodeManageModel model = new TreeNodeManageModel();
            model.BaseType = obj.GetValue<string>("baseType", string.Empty);
            // A missing level or parent id defaults to 1.
            model.Leveal = obj.GetValue<int>("leveal", 1);
            model.Parid = obj.GetValue<int>("parid", 1);
            model.TypeCode = obj.GetValue<string>("typecode", string.Empty);
            model.TypeName = obj.GetValue<string>("typename", string.Empty);
            model.Typeid = obj.GetValue<int>("typeid");
            var data = BaseManager.CreateInstall<TreeNodeManageModel>(BaseInfoType.TreeNodeManage).Delete(model);
            if (data.IsSuccess)
            {
                // The category is logged with IfParentClass 1, while product records use 0.
                this.WriteOperatedRecord(model.Typeid, "Delete", 1);
            }
            return data;
        }
        [Galbenia.Web.Ajax.WebMethod]
        public IResultData Start(int PTypeID)
        {
            // The shop step runs only for products the check reports as shop-linked, and it is
            // skipped for products whose IsUpload is 0.
            bool isexitgoos = new ProductInfo().CheckGoodsIsOS(PTypeID);
            if (EShopZT.DBName == SessionManager.DBName && EShopZT.IsBindCompany() && isexitgoos)
            {
                var hashobj = new ProductInfo().GetGoodsDetail(PTypeID);
                if (hashobj.GetValue<int>("IsUpload") != 0)
                {

                    // Flag 0 tells the shop to enable the product; a shop failure throws here,
                    // before the local state changes.
                    UpLaodGoods(hashobj, 0);
                }
            }
            // IsOperability gets 1 for Start and 0 for Stop, the reverse of the flag sent to the
            // shop.
            var retvalue = ptype.IsOperability<int>(1, PTypeID);
            if (retvalue.IsSuccess)
            {
                this.WriteOperatedRecord(PTypeID, "Start", 0);
            }
            return retvalue;

        }

        [Galbenia.Web.Ajax.WebMethod]
        public IResultData Stop(int PTypeID)
        {
            bool isexitgoos = new ProductInfo().CheckGoodsIsOS(PTypeID);
            if (EShopZT.DBName == SessionManager.DBName && EShopZT.IsBindCompany() && isexitgoos)
            {
                var hashobj = new ProductInfo().GetGoodsDetail(PTypeID);
                if (hashobj.GetValue<int>("IsUpload") != 0)
                {

                    UpLaodGoods(hashobj, 1);
                }


            }

            var retvalue = ptype.IsOperability<int>(0, PTypeID);
            if (retvalue.IsSuccess)
            {
                this.WriteOperatedRecord(PTypeID, "Stop", 0);
            }
            return retvalue;
        }

        /// <summary>
        /// isstop chooses both the conversion mode and the error text: -1 (the default, a delete)
        /// converts with 1, while 0 or 1 convert with 0, and isstop is passed through in every
        /// case.
        /// </summary>
        private void UpLaodGoods(IHashObject obj, int isstop = -1)
        {
            //ISOS:0 启用，1：停用，-1 表示删除

            PtypeEdit pEdit = new PtypeEdit();
            PtypeUpNew pnew = new PtypeUpNew();
            List<PtypeEntity> list = new List<PtypeEntity>();

            if (isstop == -1)   //删除
            {
                list = pEdit.ConvertPtypeEntity((HashObject)obj, 1, isstop);
            }
            else
                list = pEdit.ConvertPtypeEntity((HashObject)obj, 0, isstop);

            var result = pnew.CallApi(list);
            ArrayList array = result.ResultData.GetValue<ArrayList>("PtypeResponseList");
            // A non-empty PtypeResponseList means failure here, so any returned entry aborts the
            // operation.
            if (result.P_Code != ProcessCode.Normal || array.Count > 0)
            {
                // The message covers delete, enable or disable according to isstop.
                throw new Exception((isstop == -1 ? "商品在网店中被使用无法删除，请重试！" : ((isstop == 0 ? "启用" : "停用") + "网店商品失败，请重试！")));
            }

        }

        [Galbenia.Web.Ajax.WebMethod]
        public IResultData Delete(ProductModel model)
        {
            IResultData data = new ResultData();
            // For a shop-linked product, the shop delete runs first, and the product's shop link
            // is removed only after the local delete succeeds.
            bool isexitgoos = new ProductInfo().CheckGoodsIsOS(model.GoodsID);
            if (EShopZT.DBName == SessionManager.DBName && EShopZT.IsBindCompany() && isexitgoos)
            {
                var hashobj = new ProductInfo().GetGoodsDetail(model.GoodsID);
                if (hashobj.GetValue<int>("IsUpload") != 0)
                {
                    UpLaodGoods(hashobj);
                }
                data = ptype.Delete(model);
                if (data.IsSuccess)
                {
                    new ProductInfo().DeleteGoodsRelationship(model.GoodsID);
                }
            }
            else
                data = ptype.Delete(model);

            // The log entry is written after either branch succeeds.
            if (data.IsSuccess)
            {
                this.WriteOperatedRecord(model.GoodsID, "Delete", 0);
            }
            return data;
        }

        protected override int GetMenuId()
        {
            return 2507;
        }

        /// <summary>
        /// Callers pass IfParentClass 1 for categories and 0 for products.
        /// </summary>
        private void WriteOperatedRecord(int goodsid, string OperateType, int IfParentClass)
        {
            ProductInfo BLL = new ProductInfo();
            BaseOperatedRecordModel r = new BaseOperatedRecordModel();
            r.IfParentClass = IfParentClass;
            r.BaseInfoID = goodsid;
            r.OperateType = OperateType;
            r.BaseType = "P";
            BLL.WriteOperatedRecord(r);
        }


    }
}
