/*
 * Page for allot difference bills. Initialize exposes the AllotInspect flag from configuration.
 * LoadBill names UP_PD_QueryAllotDifBillData and attaches an inline handler that builds the header
 * and details from tables 0 and 1. When the enforced serial setting is on, the handler also
 * attaches serial lists from table 2. BindLimit adds a ReqLimit flag, SysConfig appends the
 * price-differ request number key, and GetExpandData returns extra fields for the chosen in and
 * out warehouses.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Script;
using D9.Common;
using D9.BLL.SysSet;
using D9.BLL.Login;
using D9.BLL.Bill.Stock;
using D9.Model;
using Galbenia.Task;
using D9.Model.Bill;
using D9.Model.Bill.Stock;
using System.Data.SqlClient;
using Galbenia.Web.Ajax;
using StructureMap;
using D9.Interface.Model;
using D9.BLL;

namespace D9.Bill.Stock
{
    /// <summary>
    /// 调拨差异单
    /// </summary>
    [Pluggable("AllotDifBill")]
    [NeedLogin()]
    public class PriceAllotBill : BillPageParent<PriceAllotBillModel>
    {
        public override void Initialize()
        {
            base.Initialize();

            // A config value of 1 gives true; any other value, including the default 0, gives
            // false.
            this.Context["AllotInspect"] = (ConfigData.GeteValue<int>(ConfigKey.d9_allot_price_inspect, 0) == 1 ? true : false); 
        }

        /// <summary>
        /// 获取单据类型。
        /// </summary>
        /// <returns>单据类型</returns>
        public override BillType GetBillType()
        {
            return BillType.AllotDifBill;
        }
        protected override int GetMenuId()
        {
            return 2022;
        }
        protected override void LoadBill(LoadBillParams billParams)
        {
            /*根据ID加载单据数据*/
            billParams.ProcedureName = "UP_PD_QueryAllotDifBillData";

            // The lambda calls GetBillType on this page instance when the event is raised.
            billParams.OwnerLoadBilled += (LoadBilledEventArgs data) =>
            {
                if (data.dtArry == null)
                {
                    data.BillData = new HashObject();
                    return;
                }
                IHashObject billData = DbHelper.DataTableFirstRowToObject(data.dtArry[0]);
                if (billData == null)
                    billData = new HashObject();
                IHashObject result = billData;
                result["BillType"] = (int)GetBillType();
                result["Details"] = DbHelper.DataTableToObjectList(data.dtArry[1]);//明细
                // BillData is assigned before the serial step. Because result is the same object,
                // the serial fields added later still appear in BillData.
                data.BillData = result;

                #region 判断开启强制串码，查询单据明细信息

                if (ConfigData.GeteValue<bool>(ConfigKey.d9_stk_enforce_sn_bill_show, false))
                {
                    // Unlike the assembly bill, the serials here come from table 2, since this
                    // bill has no secondary details.
                    IHashObjectList SerialArry = DbHelper.DataTableToObjectList(data.dtArry[2]);//串码
                    foreach (IHashObject items in (IHashObjectList)result["Details"])
                    {
                        IHashObjectList serials = new HashObjectList();
                        foreach (IHashObject value in SerialArry)
                        {
                            // A detail row with DID 8 collects every serial row whose BillDID is
                            // 8, and SNQty becomes that count.
                            if (Convert.ToInt32(items["DID"]) == Convert.ToInt32(value["BillDID"]))
                            {
                                IHashObject serial = new HashObject();
                                serial["Serial"] = value["Serial"];
                                serial["Remark"] = value["Remark"];
                                serials.Add(serial);
                            }
                        }
                        items["SNQty"] = serials.Count;
                        items["Serials"] = serials;
                    }
                }
                #endregion

            };
        }       

        /// <summary>
        /// 绑定单据权限
        /// </summary>
        protected override void BindLimit()
        {
            base.BindLimit();
            // The flag is true for user ID 1, or when the user holds privilege 1410710.
            this.Context["ReqLimit"] = SessionManager.GetLoginUser().UserId == 1 || OperatorLimit.GetLimit(1410710);
        }
        /// <summary>
        /// 追加其它系统参数（如系统定制参数等
        /// 调拨差异单单据页面确认函数获取关联的单据编号是否为空
        /// </summary>
        /// <param name="configList">追加的系统参数key值列表</param>
        protected override void SysConfig(ref IList<ConfigKey> configList, ref bool isBindConfig)
        {
            // The base keys are collected first, then one more key is appended to the same list
            // passed by reference.
            base.SysConfig(ref configList, ref isBindConfig);
            configList.Add(ConfigKey.d9_stk_price_differ_req_no);
        }

        //调入仓库选择后选中调入仓库时带出调入仓/出库仓自定义A-E栏位
        [WebMethod]
        public IHashObject GetExpandData(int InWhsID, int OutWhsID)
        {
            IHashObject data = new HashObject();
            using (DbHelper db = new DbHelper(D9.BLL.SessionManager.ConnectionString))
            {
                db.AddParameter("@InWhsID", InWhsID);
                // The column aliases carry the InWhs_ prefix, so they cannot clash with the
                // out-warehouse fields added next.
                data = db.SelectFirstRow("SELECT WhsNO InWhsNO,Tel InWhs_Tel,LinkMan InWhs_LinkMan,Address InWhs_Address,Remark InWhs_Remark FROM dbo.BD_Whs WHERE WhsID=@InWhsID ");
                db.AddParameter("@OutWhsID", OutWhsID);
                // The out-warehouse row is copied into the same object. For example, InWhsID 3 and
                // OutWhsID 5 return InWhsNO and OutWhsNO side by side in one hash.
                db.SelectFirstRow("SELECT WhsNO OutWhsNO,Tel OutWhs_Tel,LinkMan OutWhs_LinkMan,Address OutWhs_Address,Remark OutWhs_Remark FROM dbo.BD_Whs WHERE WhsID=@OutWhsID ").CopyTo(data) ;
            }
            return data;
        }
    }
}
