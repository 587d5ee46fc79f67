/*
 * Lists order and stock bills in a paged grid with a selection checkbox column, and serves detail
 * rows, warehouse data and VIP card data through web methods. InitializeContext merges filter
 * defaults into the request parameters and exposes selected request values in Context. GetConfig
 * then sets captions and flags in Context according to BillType. DataSource pages through
 * UP_PD_QueryOrderList, and every web method goes through one SelectOrderDAL created per instance.
 */
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.Login;
using D9.BLL.SysSet;
using D9.Interface.Model;
using D9.Model;
using System;
using System.Data;

namespace D9.Report.Buy
{
    /// <summary>
    /// 引用订单
    /// </summary>
    [NeedLogin]
    public class SelectOrder : ReportParent
    {
        /// <summary>
        /// Created when the instance is built, so SessionManager.ConnectionString must already be
        /// available at that point.
        /// </summary>
        private SelectOrderDAL selectDAL = new SelectOrderDAL(SessionManager.ConnectionString, string.Empty);
        public override void InitializeContext()
        {
            int isBuyOrder = pageParams.GetValue<int>("isBuyOrder");
            var whsID = pageParams.GetValue<string>("WhsID", string.Empty);
            // The BTypeID filter stays editable only when the caller passed none (0 or absent); a
            // preset VipCardNO likewise disables that filter.
            Context["BtypeEnabled"] = pageParams.GetValue<int>("BTypeID", 0) == 0;
            Context["VipCardNOEnabled"] = string.IsNullOrEmpty(pageParams.GetValue<string>("VipCardNO",string.Empty));
            // Defaults for the VIP match modes, with all three status filters switched on, are
            // merged into pageParams, which then becomes Context["Info"].
            IHashObject iph = utils.ReportFilterDataBind();
            iph["VipCardNOMatch"] = 1;
            iph["VipNameMatch"] = 0;
            iph["CardHolderMatch"] = 0;
            iph["TelMatch"] = 0;
            iph["Stt_1"] = 1;
            iph["Stt_2"] = 1;
            iph["Stt_3"] = 1;

            iph.CopyTo(pageParams);

            Context["Info"] = pageParams;
            int _whsID;
            // WhsID arrives as a string that is read before the merge; a non-numeric or missing
            // value becomes 0, so "12" gives 12 and "" gives 0.
            Context["WhsID"] = int.TryParse(whsID, out _whsID) ? _whsID : 0;
            Context["WhsName"] = pageParams.GetValue<string>("WhsName", string.Empty);
            Context["BillBTypeID"] = pageParams.GetValue<int>("BillBTypeID", 0);
            // Runs last and reads BillType from pageParams to choose captions.
            GetConfig();
        }
        public override IPagerDataSource DataSource(string conString)
        {
            QueryFun<IResultData> queryFun = delegate(IHashObject queryParam, DbHelper task)
            {
                IResultData result = StructureMap.ObjectFactory.GetInstance<IResultData>();
                task.AddParameter("@PageNo", queryParam.GetValue("PageNo", 1));
                task.AddParameter("@PageSize", queryParam.GetValue("PageSize", 15));
                task.AddParameter("@BillCode", queryParam.GetValue("BillCode", string.Empty));
                task.AddParameter("@BTypeID", queryParam.GetValue("BTypeID", 0));
                task.AddParameter("@DeptID", queryParam.GetValue("DeptID", string.Empty));
                task.AddParameter("@ElyID", queryParam.GetValue("ElyID", string.Empty));
                task.AddParameter("@WhsID", queryParam.GetValue("WhsID", string.Empty));
                task.AddParameter("@GoodsNo", queryParam.GetValue("GoodsNo", string.Empty));
                task.AddParameter("@GoodsName", queryParam.GetValue("GoodsName", string.Empty));
                task.AddParameter("@Summary", queryParam.GetValue("Summary", string.Empty));
                task.AddParameter("@Description", queryParam.GetValue("Description", string.Empty));
                task.AddParameter("@BillStartDate", queryParam.GetValue<DateTime>("BillStartDate"));
                task.AddParameter("@BillEndDate", Utils.GetEndDate(queryParam.GetValue<DateTime>("BillEndDate")));
                // Delivery dates are passed as strings with an empty default, unlike the bill
                // dates, which are read as DateTime.
                task.AddParameter("@DlvStartDate", queryParam.GetValue<string>("DlvStartDate",""));
                task.AddParameter("@DlvEndDate", queryParam.GetValue<string>("DlvEndDate",""));
                task.AddParameter("@OperatorID", SessionManager.UserID);
                task.AddParameter("@BillType", queryParam.GetValue("BillType", 0));
                task.AddParameter("@VipCardNO", queryParam.GetValue("VipCardNO", string.Empty));
                // VipCardNOMatch falls back to 1, the same as the default set in
                // InitializeContext; the other match modes fall back to 0.
                task.AddParameter("@VipCardNOMatch", queryParam.GetValue("VipCardNOMatch", 1));
                task.AddParameter("@VipCardTypeID", queryParam.GetValue("VipCardTypeID", string.Empty));
                task.AddParameter("@VipName", queryParam.GetValue("VipName", string.Empty));
                task.AddParameter("@VipNameMatch", queryParam.GetValue("VipNameMatch", 0));
                task.AddParameter("@CardHolder", queryParam.GetValue("CardHolder", string.Empty));
                task.AddParameter("@CardHolderMatch", queryParam.GetValue("CardHolderMatch", 0));
                task.AddParameter("@Tel", queryParam.GetValue("Tel", string.Empty));
                task.AddParameter("@TelMatch", queryParam.GetValue("TelMatch", 0));
                // The status flags fall back to 0 when absent, although InitializeContext sets all
                // three to 1.
                task.AddParameter("@Stt_1", queryParam.GetValue("Stt_1", 0));
                task.AddParameter("@Stt_2", queryParam.GetValue("Stt_2", 0));
                task.AddParameter("@Stt_3", queryParam.GetValue("Stt_3", 0));
                task.AddParameter("@IsHistory", queryParam.GetValue("IsHistory", 0));
                DataTable dt = task.ExecuteProcedure("UP_PD_QueryOrderList");
                // The Ckb selection column, set to false on every row, is added only when rows
                // came back; a null or empty result is returned without it.
                if (dt != null && dt.Rows.Count > 0)
                {
                    dt.Columns.Add(new DataColumn("Ckb", Type.GetType("System.Boolean")));
                    foreach (DataRow dr in dt.Rows)
                    {
                        dr["Ckb"] = false;
                    }
                }
                result.Data = dt;
                return result;
            };
            return new GridSpPagerSource(pageParams, queryFun);
        }
        [WebMethod]
        public IResultData DetailDataSource(IHashObject param)
        {
            // The serial-number flag is true only when the SerialNoMgt setting equals 1, and it is
            // added to the caller's hash before the DAL query.
            param["SerialNoMgt"] = ConfigData.GeteValue<int>(ConfigKey.SerialNoMgt) == 1;
            return selectDAL.QueryDetail(param);
        }
        /// <summary>
        /// Only the first list item receives the SerialNoMgt flag; the list must be non-empty and
        /// its first item an IHashObject, or the assignment throws.
        /// </summary>
        [WebMethod]
        public IHashObjectList GetDetailDataList(System.Collections.IList listParam)
        {
            ((listParam[0]) as IHashObject)["SerialNoMgt"] = ConfigData.GeteValue<int>(ConfigKey.SerialNoMgt) == 1;
            return selectDAL.GetDetailDataList(listParam);
        }
        private void GetConfig()
        {
            Context["Ppt1Caption"] = ConfigData.GeteValue<string>(ConfigKey.Ppt1Caption, "属性一");
            Context["Ppt2Caption"] = ConfigData.GeteValue<string>(ConfigKey.Ppt2Caption, "属性二");
            Context["PropertyM"] = ConfigData.GeteValue(ConfigKey.PropertyM);
            // These defaults hold for every BillType; the switch below overrides some of them, and
            // a BillType not listed keeps them with no title or column captions set.
            Context["MaxRowCount"] = 500;
            Context["UseDiscount"] = 0;
            Context["isShowImportQty"] = false;
            Context["isSaleBackImport"] = false;
            Context["isShowPurchaseQty"] = false;
            Context["DlvDateVisible"] = true;
            Context["isSalePurchaseShowPrice"] = OperatorLimit.GetLimit(1330510);//引用订单单价显示成本价权限
            // 101 and 201 are purchase and sales orders, with ordered versus arrived or shipped
            // captions and import quantity shown. 102 and 202 are purchase receipts and sales
            // outbound bills, with returned versus returnable captions and the delivery date
            // hidden; 202 also sets isSaleBackImport. 100 uses the sales-order captions with the
            // purchase discount setting and also shows purchase quantity.
            switch (pageParams.GetValue("BillType", 0))
            {
                case 101:
                    Context["UseDiscount"] = ConfigData.GeteValue(ConfigKey.UseBuyDiscount);
                    Context["title"] = "采购订单";
                    Context["colName"] = "到货";
                    Context["opColName"] = "未到货";
                    Context["qtyColName"] = "订货";
                    Context["isShowImportQty"] = true;
                    break;
                case 201:
                    Context["UseDiscount"] = ConfigData.GeteValue(ConfigKey.UseSaleDiscount);
                    Context["title"] = "销售订单";
                    Context["colName"] = "发货";
                    Context["opColName"] = "未发货";
                    Context["qtyColName"] = "订货";
                    Context["isShowImportQty"] = true;
                    break;
                case 102:
                    Context["UseDiscount"] = ConfigData.GeteValue(ConfigKey.UseBuyDiscount);

                    Context["title"] = "采购入库单";
                    Context["colName"] = "已退货";
                    Context["opColName"] = "可退";
                    Context["qtyColName"] = "采购";
                    Context["DlvDateVisible"] = false;
                    break;
                case 202:
                    Context["UseDiscount"] = ConfigData.GeteValue(ConfigKey.UseSaleDiscount);
                    Context["title"] = "销售出库单";
                    Context["colName"] = "已退货";
                    Context["opColName"] = "可退";
                    Context["qtyColName"] = "销售";
                    Context["isSaleBackImport"] = true;
                    Context["DlvDateVisible"] = false;
                    break;
                case 100:
                    Context["UseDiscount"] = ConfigData.GeteValue(ConfigKey.UseBuyDiscount);
                    Context["title"] = "销售订单";
                    Context["colName"] = "发货";
                    Context["opColName"] = "未发货";
                    Context["qtyColName"] = "订货";
                    Context["isShowImportQty"] = true;
                    Context["isShowPurchaseQty"] = true;
                    break;
            }
        }
        public override void InitializeQuery(Task task)
        {
        }
        protected override int GetMenuId()
        {
            // Only the two order types map to a menu id; every other bill type returns 0.
            switch (pageParams.GetValue("BillType", 0))
            {
                case 101:
                    return -10011;
                case 201:
                    return -20011;
                default:
                    return 0;
            }
        }
        [WebMethod]
        public IResultData GetWhsPt(int whsID)
        {
            return selectDAL.QueryWhsPt(whsID);
        }

        public override IHashObject GetSysPlan()
        {
            // No system plan exists for this page, so an empty hash is returned.
            return new HashObject();
        }

        [WebMethod]
        public IHashObject GetVipCardInfo(int vipCardID)
        {
            return selectDAL.QueryVipCardInfo(vipCardID);
        }
    }
}
