/*
 * Serves the purchase-return bill page as a set of hooks on the shared bill page base. Initialize
 * and BindLimit add permission flags to the page Context, and SysConfig adds two purchase settings
 * to the config list. LoadBill names the stored procedure and attaches a handler that turns its
 * result tables into one bill object: header, details, optional account rows and, when enabled,
 * serial numbers per detail line. When the page is opened to copy a bill, the handler also reads
 * the partner's current payable balance. doMatchBtypeGoodsNo records the partner's own goods
 * number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.SessionState;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Task;
using D9.BLL.Bill;
using D9.BLL.SysSet;
using D9.BLL.Login;
using D9.Model.SysSet;
using D9.Model.Bill.Buy;

using D9.Common;
using D9.Interface.Model;
using D9.Model;
using D9.Model.Bill;
namespace D9.Bill.Buy
{
    /// <summary>
    /// StructureMap registers this page under the plugin name "BuyBackBill".
    /// </summary>
    [StructureMap.Pluggable("BuyBackBill")]
    public class BuyBackBill : BillPageParent<BuyBackBillModel>
    {
        public override void Initialize()
        {
            // The base initialization runs first, and the two flags below are then added to the
            // Context it prepared.
            base.Initialize();

            // One permission check drives both total flags, so the before-bill and current payable
            // totals are shown or hidden together.
            bool hasDlg = OperatorLimit.GetLimit(1711410);
            this.Context["ShowBeforeAPTotal"] = hasDlg;
            this.Context["ShowCurAPTotal"] = hasDlg;
        }

        public override BillType GetBillType()
        {
            return BillType.BuyBackBill;
        }

        /// <summary>
        /// 加载退货单实体及明细
        /// </summary>
        /// <param name="billParams">加载单据的参数</param>
        protected override void LoadBill(LoadBillParams billParams)
        {

            billParams.ProcedureName = "UP_PD_QueryBuyBackBillData";
            // The handler reads the procedure's tables by position: index 0 is the header row, 1
            // the detail lines, 2 the optional multi-account rows and 3 the serial rows.
            billParams.OwnerLoadBilled += delegate(LoadBilledEventArgs data)
            {
                // With no tables, the bill data is an empty object rather than null.
                if (data.dtArry == null)
                {
                    data.BillData = new HashObject();
                    return;
                }

                // If the header conversion gives null, an empty object is used so the keys below
                // can still be set.
                var hashObj = DbHelper.DataTableFirstRowToObject(data.dtArry[0]);
                if (hashObj == null)
                {
                    hashObj = new HashObject();
                }
                IHashObject billObj = hashObj;
                billObj["BillType"] = (int)GetBillType();
                billObj["Details"] = DbHelper.DataTableToObjectList(data.dtArry[1]);
                // Only copy mode recomputes the balance, as QmAP minus QmAR with nulls read as 0.
                // For example, QmAP 500 and QmAR 120 give 380. When the partner has no BD_ARAP
                // row, the value is 0.
                if (pageParams != null && pageParams.ContainsKey("Type") && pageParams["Type"].ToString() == "Copy")
                {
                    using (DbHelper Task = new DbHelper(D9.BLL.SessionManager.ConnectionString))
                    {
                        string sql = @" SELECT isnull(QmAP ,0)- isnull(QmAR,0)  AS BeforeAPTotal
                                                FROM  dbo.BD_ARAP 
                                                where  btypeid =@btypeid";
                        Task.AddParameter("@btypeid", billObj["BTypeID"]);
                        var rowBeforeARTotal = Task.SelectFirstRow(sql);
                        if (rowBeforeARTotal == null || rowBeforeARTotal.Count == 0)
                        {
                            billObj["BeforeAPTotal"] = 0M;
                        }
                        else
                        {
                            billObj["BeforeAPTotal"] = rowBeforeARTotal.GetValue("BeforeAPTotal", 0M);
                        }
                    }
                }

                // The account table is optional, so the length check keeps a two-table result from
                // indexing past the end.
                if (data.dtArry.Length > 2)
                {
                    billObj["MulAccount"] = DbHelper.DataTableToObjectList(data.dtArry[2]);
                }

                billObj["isLoad"] = true;
                data.BillData = billObj;

                //加载序列号信息
                if (ConfigData.GeteValue(ConfigKey.SalSet_EnableSaleSerialsQtyCtrl, false))
                {
                    // Each detail gets the serial rows whose BillDID equals its DID. For example,
                    // details with DID 7 and 8 and serial rows with BillDID 7, 7, 8 get SNQty 2
                    // and 1. Each detail scans the whole serial list.
                    var sn = DbHelper.DataTableToObjectList(data.dtArry[3]);
                    foreach (IHashObject item in (IHashObjectList)billObj["Details"])
                    {
                        var serials = new HashObjectList();
                        foreach (IHashObject snItem in sn)
                        {
                            if (Convert.ToInt32(item["DID"]) == Convert.ToInt32(snItem["BillDID"]))
                            {
                                HashObject serialItem = new HashObject();
                                serialItem["Serial"] = snItem["Serial"];
                                serialItem["Remark"] = snItem["Remark"];
                                serials.Add(serialItem);
                            }
                        }
                        item["SNQty"] = serials.Count;
                        item["Serials"] = serials;
                    }
                }
            };
        }

        protected override int GetMenuId()
        {
            return 1504;
        }

        protected override void BindLimit()
        {
            base.BindLimit();

            // The Limits object built by the base is extended with the purchase-bill view
            // permission and stored back.
            HashObject limits = (HashObject)Context["Limits"];

            int jurItem;
            jurItem = 1210110;
            limits["BuyBillViewLimit"] = OperatorLimit.GetLimit(jurItem);
            Context["Limits"] = limits;
        }

        protected override void SysConfig(ref IList<ConfigKey> configList, ref bool isBindContext)
        {
            // Both purchase settings are appended after the base list.
            base.SysConfig(ref configList, ref isBindContext);           
            configList.Add(D9.Model.ConfigKey.PurSet_SettleDateLessToday);
            configList.Add(D9.Model.ConfigKey.PurSet_AddUpCheckGoodsRepeat);
        }

        /// <summary>
        /// Returns true on every path. If any goods of this partner already carries the number,
        /// nothing is written. A goods id of "0" also writes nothing. Otherwise the partner's row
        /// for this goods has its number updated, or a new row is inserted.
        /// </summary>
        [WebMethod]
        public bool doMatchBtypeGoodsNo(string btypeid, string goodsid, string btypegoodsno)
        {
            using (Galbenia.Task.Task task = new Galbenia.Task.Task(D9.BLL.SessionManager.ConnectionString))
            {
                var sqlchk = string.Format(
                    @"select 1 from BD_Goods_NO where BTypeID =@BTypeID and GoodsNO = @GoodsNO"
                    );
                task.AddParameter("@GoodsID", goodsid);
                task.AddParameter("@BTypeID", btypeid);
                task.AddParameter("@GoodsNO", btypegoodsno);
                var chk = task.ExecuteFirstRowSQL(sqlchk);
                if (chk != null)
                {
                    return true;
                }
                else
                {
                    if (goodsid == "0") return true;
                    sqlchk = string.Format(
                               @"if exists(select 1 from BD_Goods_NO where GoodsID = @GoodsID and BTypeID = @BTypeID) UPDate BD_Goods_NO set GoodsNO = @GoodsNO where GoodsID = @GoodsID and BTypeID = @BTypeID else Insert Into BD_Goods_NO(BTypeID,GoodsID,GoodsNO) values(@BTypeID,@GoodsID,@GoodsNO)"
                               );
                    task.AddParameter("@GoodsID", goodsid);
                    task.AddParameter("@BTypeID", btypeid);
                    task.AddParameter("@GoodsNO", btypegoodsno);
                    task.ExecuteIntSQL(sqlchk);
                    return true;
                }
            }
        }
        protected override int GetDefaultWidth()
        { 
            return 1235; 
        }
    }
}
