/*
 * Stock check bill page. On load it maps the stored procedure's three tables into a header, a list
 * of details and per-detail serial lists. For each detail it also adds display strings that split
 * the stock and counted quantities across the item's three units. BindLimit sets the create,
 * modify and date-change flags both as separate Context values and as one Limits object, granting
 * all of them to user ID 1. FreshStock passes goods to the page's StockCheckBillBLL, and new bills
 * start with an empty BarCode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Galbenia.Task;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using StructureMap;

using D9.BLL;
using D9.BLL.Bill;
using D9.BLL.Bill.Sale;
using D9.BLL.Bill.Stock;
using D9.BLL.Login;
using D9.BLL.SysSet;
using D9.Interface.Model;
using D9.Model;

namespace D9.Bill.Stock
{
    public class StockCheckBill : BillPageParent<D9.Model.Bill.Stock.StockCheckBillModel>
    {

        /// <summary>
        /// One BLL instance per page object, used by FreshStock.
        /// </summary>
        private StockCheckBillBLL bll = new StockCheckBillBLL();

        public override void Initialize()
        {
            base.Initialize();
        }

        public override D9.Model.Bill.BillType GetBillType()
        {
            return D9.Model.Bill.BillType.StockCheckBill;
        }


        public override IResultData NewBill() {
            IResultData result = base.NewBill();
            ((IHashObject)result.Data)["BarCode"] = string.Empty;
            return result;
        }

        [WebMethod]
        public IResultData FreshStock(IList goodsInfo) {
            return bll.FreshStock(goodsInfo);
        }

        protected override void LoadBill(LoadBillParams billParams)
        {
            billParams.ProcedureName = "UP_PD_QueryStockBill";//商品盘点单
            billParams.OwnerLoadBilled += (LoadBilledEventArgs data) =>
            {
                // Tables are read by position: 0 is the header, 1 the details and 2 the serials,
                // so all three must be present.
                IHashObject hobj = DbHelper.DataTableFirstRowToObject(data.dtArry[0]) ?? new HashObject();
                IHashObjectList details = ConvfactorData(DbHelper.DataTableToObjectList(data.dtArry[1]));

                IHashObjectList serials = DbHelper.DataTableToObjectList(data.dtArry[2]);
                if (serials != null && serials.Count > 0)
                {
                    // Serials are grouped under each detail by matching DID to BillDID, and each
                    // serial is copied so that every detail holds its own objects. A detail with
                    // no match gets an empty list, but when table 2 has no rows no detail gets a
                    // Serials key at all.
                    foreach (IHashObject item in details) {
                        IHashObjectList serialList = new HashObjectList();
                        foreach (IHashObject serial in serials) {
                            if (item["DID"].Equals(serial["BillDID"])) {
                                IHashObject detail = new HashObject();
                                serial.CopyTo(detail);
                                serialList.Add(detail);
                            }
                        }
                        item["Serials"] = serialList;
                    }
                }
                
                hobj["Details"] = details;
                // The header is copied into the existing data.BillData rather than replacing that
                // object.
                hobj.CopyTo(data.BillData);
            };
        }

        protected override void BindLimit() {
            HashObject Limit = new HashObject();
            if (SessionManager.GetLoginUser().UserId == 1)
            {
                Context["Create"] = true;
                Context["Modify"] = true;
                Context["ModifyDate"] = true;
            }
            else
            {
                // Other users' flags are looked up by jurID. The result is keyed by each limit
                // id's string form, and a missing key converts to false.
                int[] limitkeys = new int[] { (int)LimitID.盘点单.新建, (int)LimitID.盘点单.修改, (int)LimitID.盘点单.修改制单日期 };
                IHashObject limit = OperatorLimit.GetLimit(OperatorLimit.LimitKey.jurID,limitkeys);
                Context["Create"] = Convert.ToBoolean(limit[((int)LimitID.盘点单.新建).ToString()]);
                Context["Modify"] = Convert.ToBoolean(limit[((int)LimitID.盘点单.修改).ToString()]);
                Context["ModifyDate"] = Convert.ToBoolean(limit[((int)LimitID.盘点单.修改制单日期).ToString()]);
            
            }
            Limit["Create"] = Context["Create"];
            Limit["Modify"] = Context["Modify"];
            Limit["ModifyDate"] = Context["ModifyDate"];
            Context["Limits"] = Limit;
            // Querying print records is allowed for user 1 or for users who hold that limit.
            AddClientContext("IsQueryPringLog", SessionManager.GetLoginUser().UserId == 1 || OperatorLimit.GetLimit((int)LimitID.盘点单.查询打印记录), true);
        }

        /// <summary>
        /// 单位切分
        /// </summary>
        private IHashObjectList ConvfactorData(IHashObjectList detail) {
            // Each row is copied, and three units are built from Convfactor1–3 and Unit1–3 in that
            // order. ConvfactorSort gives a second ordering, and both lists are passed to
            // _calcAuQty.
            IHashObjectList details = new HashObjectList();
            foreach (IHashObject item in detail) {
                IHashObject itemNew = new HashObject();
                item.CopyTo(itemNew);

                List<_Unit> ls = new List<_Unit>();
                _Unit unit1 = new _Unit();
                unit1.Convfactor = Convert.ToDecimal(itemNew["Convfactor1"]);
                unit1.Unit = itemNew["Unit1"].ToString();
                ls.Add(unit1);

                _Unit unit2 = new _Unit();
                unit2.Convfactor = Convert.ToDecimal(itemNew["Convfactor2"]);
                unit2.Unit = itemNew["Unit2"].ToString();
                ls.Add(unit2);

                _Unit unit3 = new _Unit();
                unit3.Convfactor = Convert.ToDecimal(itemNew["Convfactor3"]);
                unit3.Unit = itemNew["Unit3"].ToString();
                ls.Add(unit3);

                decimal StockQty = Convert.ToDecimal(itemNew["StockQty"]);

                decimal checkQty = Convert.ToDecimal(itemNew["CheckQty"]);

                List<_Unit> lsNew = ConvfactorSort(ls);
                // Negative stock is split as its absolute value with "-" placed in front; for
                // example, -5 is passed as 5 and stored as "-" plus the result. Zero stock leaves
                // AuStockQty unset, while a zero count stores an empty string.
                if (StockQty < 0) {
                    itemNew["AuStockQty"] = "-" + _calcAuQty(-StockQty, ls, lsNew);
                } else if (StockQty > 0) {
                    itemNew["AuStockQty"] = _calcAuQty(StockQty, ls, lsNew);
                }
                itemNew["AuCheckQty"] = (checkQty != 0 ? _calcAuQty(checkQty, ls, lsNew) : string.Empty);

                details.Add(itemNew);
            }
            return details;
        }


        protected override int GetMenuId()
        {
            return 2007;
        }
        /// <summary>
        /// Adds one config key to the base list so that this page also receives that setting.
        /// </summary>
        protected override void  SysConfig(ref IList<ConfigKey> configList, ref bool isBindConfig)
        {
 	        base.SysConfig(ref configList,ref isBindConfig);
            configList.Add(ConfigKey.商品例外情况警示数值);
        }
    }

}
