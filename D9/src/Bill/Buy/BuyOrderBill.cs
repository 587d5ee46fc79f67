/*
 * Purchase order page, shown only after login. On load, a handler works out whether the current
 * user may see costs on this order and stores the answer in Context. BindLimit then adds the Pay
 * and Gift flags and sets that cost flag to true if it is still missing. Web methods set an order
 * back to draft status and record a supplier's part number.
 */
using Galbenia;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.ApiUtils.Utils;
using D9.BLL;
using D9.BLL.Login;
using D9.Model;
using D9.Model.Bill;
using StructureMap;
using System;
using System.Collections.Generic;
using System.Data;

namespace D9.Bill.Buy
{
    [NeedLogin]
    public class BuyOrderBill : BillPageParent<BuyOrderBillModel>
    {
        public override void Initialize()
        {
            base.Initialize();
            var ztInfo = LoginHelper.GetD9ZtInfo(SessionManager.ConnectionString);
            // int.Parse throws if VersionCategory is not numeric. The load-bill option needs both
            // right 1330410 and a category above 0.
            Context["isShowLoadBill"] = D9.BLL.Login.OperatorLimit.GetLimit(1330410) && int.Parse(ztInfo.VersionCategory) > 0 ;
        }
        public override BillType GetBillType()
        {
            return BillType.BuyOrderBill;
        }

        public override D9.Interface.Model.IResultData NewBill()
        {
            D9.Interface.Model.IResultData result = base.NewBill();
            // Changes the data object of the result the base page built, so the caller gets these
            // defaults without another copy.
            IDictionary<string, object> bill = result.Data as IHashObject;
            bill["DlvDate"] = DateTime.Now;
            bill["BarCode"] = string.Empty;
            return result;
        }

        protected override void SysConfig(ref IList<ConfigKey> configList, ref bool isBindConfig)
        {
            base.SysConfig(ref configList, ref isBindConfig);
            configList.Add(ConfigKey.GB117);
        }

        protected override void LoadBill(LoadBillParams billParams)
        {
            billParams.ProcedureName = "UP_PD_QueryPchOrdBill";
            billParams.OwnerLoadBilled += new LoadBillEventHandler(billParams_OwnerLoadBilled);
        }

        internal void billParams_OwnerLoadBilled(LoadBilledEventArgs e)
        {
            // User id 1 keeps both flags true, so it always gets cost access.
            bool loadBill = true;
            bool actionBillNotLimit = true;
            bool isStopOver = false;
            if (SessionManager.GetLoginUser().UserId != 1)
            {
                //当前操作员是否可以读取非自制单据 自制单据可以任意使用关联单据 默认可以
                /////////读取成本限制,1131610 采购订单（成本），1210011 跨部门单据，可查看成本
                int[] limitCodes = new int[2] { 1131610, 1210011};
                var limit2 = D9.BLL.Login.OperatorLimit.GetLimit(D9.BLL.Login.OperatorLimit.LimitKey.jurID, limitCodes);
                loadBill = Convert.ToBoolean(limit2["1131610"]);
                actionBillNotLimit = Convert.ToBoolean(limit2["1210011"]);
            }
            // An order counts as closed if its header StopTag is 1, or if no open detail row has
            // BSQty above ComQty. For example, one open row with BSQty 10 and ComQty 4 keeps the
            // order open.
            if (e.dtArry.Length != 0 && e.dtArry[0].Rows.Count > 0)
            {
                //单据关闭状态 判断
                isStopOver = Convert.ToInt32(e.dtArry[0].Rows[0]["StopTag"]) == 1;
                //查询全部单据明细是否有剩余量
                if (!isStopOver) isStopOver = e.dtArry[1].Select("StopTag = 0 AND BSQty > ComQty").Length > 0 ? false : true;
            }
            //当前操作员 是否有读取成本权限和 当前单据状态是否可用读取单据
            if (!isStopOver && actionBillNotLimit && !loadBill)
            {
                //是否有读取未设置成本权限
                loadBill = true;
            }
            // An open order lets a cross-department user without the cost right see costs. This
            // handler only sets Context and leaves e.BillData as it was.
            Context["CostLimitForOrd"] = loadBill;
        }
        protected override void BindLimit()
        {
            base.BindLimit();
            // The cast and indexer below require Context["Limits"] to already hold an IHashObject.
            var limit = (IHashObject)Context["Limits"];
            ApiLogs.Debug("limits:" + limit);
            //付款权限
            if (D9.BLL.SessionManager.GetLoginUser().UserId == 1)
            {
                Context["Pay"] = true;
            }
            else
            {
                //应收增加 1610012,应收减少 1610013
                int[] limitCodes = new int[2] { 1610012, 1610013 };
                var limit2 = D9.BLL.Login.OperatorLimit.GetLimit(D9.BLL.Login.OperatorLimit.LimitKey.jurID, limitCodes);
                // Pay is granted with either of the two rights; both do not have to be present.
                Context["Pay"] = Convert.ToBoolean(limit2["1610012"]) || Convert.ToBoolean(limit2["1610013"]);
            }

            limit["Pay"] = Context["Pay"];
            limit["Gift"] = Context["Gift"];
            Context["Limits"] = limit;

            // When no load handler has set the flag, for example on a new bill, cost access
            // defaults to allowed.
            if (Context["CostLimitForOrd"] == null)
            {
                //默认有成本限制权限
                Context["CostLimitForOrd"] = true;
            }
        }
        [WebMethod]
        public void CancelConfirmStatus(string billCode)
        {
            // The status is put into the SQL as its integer value, and the bill code is passed as
            // a parameter. A null code becomes an empty string, so it only matches rows whose code
            // is empty.
            string sql = string.Format("UPDATE PD_PchOrdBill SET IsDraft = {0} WHERE BillCode = @BillCode", Convert.ToInt32(BillStatus.DraftUse));
            using (Galbenia.Task.Task task = new Galbenia.Task.Task(SessionManager.ConnectionString))
            {
                task.AddParameter("@BillCode", billCode ?? string.Empty);
                task.ExecuteNonQuerySQL(sql);
            }

        }

        [WebMethod]
        public bool doMatchBtypeGoodsNo(string btypeid, string goodsid, string btypegoodsno)
        {

            // Works the same as the purchase bill's method: it returns true on every path and
            // stores the mapping only when no row has this part number and the goods id is not
            // "0".
            using (Galbenia.Task.Task task = new Galbenia.Task.Task(SessionManager.ConnectionString))
            {
                string sql = string.Format("select 1 from BD_Goods_NO where BTypeID =@BTypeID and GoodsNO = @GoodsNO");
                task.AddParameter("@GoodsID", goodsid);
                task.AddParameter("@BTypeID", btypeid);
                task.AddParameter("@GoodsNO", btypegoodsno);
                var o = task.ExecuteFirstRowSQL(sql);
                if (o != null)
                {
                    return true;
                }
                if (goodsid == "0")
                {
                    return true;
                }
                sql = string.Format(@"if exists(select 1 from BD_Goods_NO where GoodsID = @GoodsID and BTypeID = @BTypeID) UPDate BD_Goods_NO set GoodsNO = @GoodsNO where GoodsID = @GoodsID and BTypeID = @BTypeID else Insert Into BD_Goods_NO(BTypeID,GoodsID,GoodsNO) values(@BTypeID,@GoodsID,@GoodsNO)");

                task.AddParameter("@GoodsID", goodsid);
                task.AddParameter("@BTypeID", btypeid);
                task.AddParameter("@GoodsNO", btypegoodsno);
                task.ExecuteIntSQL(sql);
            }
            return true;

        }
        protected override int GetMenuId()
        {
            return 1502;
        }

    }
}
