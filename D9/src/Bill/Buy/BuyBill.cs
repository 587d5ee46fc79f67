/*
 * Purchase bill page. Initialize stores rights-based flags in Context. The load handler turns the
 * procedure's tables into a bill: a header, details, and optionally multiple accounts and per-line
 * serial numbers. It hides the logistics partner's name when the user lacks rights to that
 * partner. In copy mode it adds the supplier's current payable balance. A web method records a
 * supplier's part number for a goods item.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using StructureMap;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using D9.Model;
using D9.Model.Bill;
using D9.Model.Bill.Buy;
using D9.DAL.Bill;
using D9.BLL.Bill.Buy;
using D9.BLL.Login;
using D9.BLL;

namespace D9.Bill.Buy
{
    [Pluggable("BuyBill")]
    public class BuyBill : BillPageParent<BuyBillModel>
    {
        public override void Initialize()
        {
            base.Initialize();

         
            // User id 1 gets buy-order access whatever its rights are. Everyone else needs right
            // 1210010.
            Context["buyOrderLimit"] = (SessionManager.GetLoginUser().UserId == 1 || D9.BLL.Login.OperatorLimit.GetLimit(1210010));
            // A single right, 1711410, controls whether both payable totals are shown.
            var hasBankAmtLimit = D9.BLL.Login.OperatorLimit.GetLimit(1711410);
            Context["ShowBeforeAPTotal"] = hasBankAmtLimit;
            Context["ShowCurAPTotal"] = hasBankAmtLimit;
            Context["ModifyOrderPrice"] = D9.BLL.Login.OperatorLimit.GetLimit(1230210);
        }

        public override BillType GetBillType()
        {
            return BillType.BuyBill;
        }

        protected override void LoadBill(LoadBillParams billParams)
        {
            billParams.ProcedureName = "UP_PD_QueryBuyBillData";

            //处理数据
            billParams.OwnerLoadBilled += new LoadBillEventHandler((data) =>
            {
                // This check runs on the BillData the event carries before the model below
                // replaces it. A partner id of 0 is never masked.
                if (!HasBtypeLimit(SessionManager.GetLoginUser().UserId, data.BillData.GetValue<int>("LogistBtypeID")) && data.BillData.GetValue<int>("LogistBtypeID") != 0)
                {
                    if (data.BillData.ContainsKey("LogistBtypeName"))
                    {

                        data.BillData["LogistBtypeName"] = "***";

                    }
                }
                //单头
                if (data.dtArry == null)
                {
                    data.BillData = new HashObject();
                    return;
                }
                // If the header table has no rows, an empty object is used, so the keys written
                // below still land somewhere.
                IHashObject model = DbHelper.DataTableFirstRowToObject(data.dtArry[0]) ?? new HashObject();

                model["BillType"] = (Int32)GetBillType();
                //单身
                model["Details"] = DbHelper.DataTableToObjectList(data.dtArry[1]);
                //该供应商的应付账款总额
                if (pageParams != null && pageParams.ContainsKey("Type") && pageParams["Type"].ToString() == "Copy")
                {
                    // The payable total is only recomputed when copying, because the copy gets a
                    // fresh balance for the same supplier.
                    using (DbHelper dbHelper = new DbHelper(SessionManager.ConnectionString))
                    {
                        // The result is net payable minus receivable, with nulls treated as 0. For
                        // example, QmAP 500 and QmAR 120 give 380.
                        string sql = @" SELECT isnull(QmAP ,0)- isnull(QmAR,0)  AS BeforeAPTotal
                                                FROM  dbo.BD_ARAP 
                                                where  btypeid =@btypeid";
                        dbHelper.AddParameter("@btypeid", model["BTypeID"]);
                        var beforeAPTotal = dbHelper.SelectFirstRow(sql);
                        // If the supplier has no BD_ARAP row, the balance is set to 0 instead of
                        // being left unset.
                        if (beforeAPTotal == null || beforeAPTotal.Count == 0)
                        {
                            model["BeforeAPTotal"] = 0M;
                        }
                        else
                        {
                            model["BeforeAPTotal"] = beforeAPTotal.GetValue<decimal>("BeforeAPTotal", 0);
                        }
                    }
                }
                //多账号


                if (data.dtArry.Length > 2)
                {
                    model["MulAccount"] = DbHelper.DataTableToObjectList(data.dtArry[2]);
                }

                // isLoad is set to true on every bill built from loaded tables. A new bill never
                // reaches this handler.
                model["isLoad"] = true;
                data.BillData = model;
                // The mask is applied again here because the model has just replaced the BillData
                // that the first check changed.
                if (!HasBtypeLimit(SessionManager.GetLoginUser().UserId, model.GetValue<int>("LogistBtypeID")) && model.GetValue<int>("LogistBtypeID") != 0 && model.ContainsKey("LogistBtypeName"))
                {
                    model["LogistBtypeName"] = "***";
                }
                // When serial display is on, a fourth table is read at index 3, so the procedure
                // must return it.
                if (D9.BLL.SysSet.ConfigData.GeteValue<bool>(ConfigKey.BUY_SHOWSERI))
                {
                    //查询序列号
                    IHashObjectList serials = DbHelper.DataTableToObjectList(data.dtArry[3]);

                    //给每个商品行添加序列号
                    foreach (IHashObject detail in (IHashObjectList)model["Details"])
                    {
                        // Each detail line scans every serial row, so the cost grows as lines
                        // times serials. Serials are matched by DID equal to BillDID. For example,
                        // two serial rows with BillDID 7 give the line with DID 7 an SNQty of 2.
                        IHashObjectList s = new HashObjectList();
                        foreach (IHashObject serialItem in serials)
                        {
                            if (Convert.ToInt32(detail["DID"]) == Convert.ToInt32(serialItem["BillDID"]))
                            {
                                IHashObject temp = new HashObject();
                                temp["Serial"] = serialItem["Serial"];
                                temp["Remark"] = serialItem["Remark"];
                                s.Add(temp);
                            }
                        }
                        detail["SNQty"] = s.Count;
                        detail["Serials"] = s;
                    }
                }

            });
        }

        protected override int GetMenuId()
        {
            return 1501;
        }

        protected override void SysConfig(ref IList<ConfigKey> configList, ref bool isBindContext)
        {
            base.SysConfig(ref configList, ref isBindContext);
            //供应商锁定物料，0-提示，1-可改，2-禁改
            configList.Add(ConfigKey.BD003);
            //商品任意列输入一个字符，触发选择商品，0-否，1-是
            configList.Add(ConfigKey.BD005);
            // Adds GB112 to the keys the base page loads, next to the two keys documented above.
            configList.Add(ConfigKey.GB112);
        }
        /// <summary>
        /// Every path returns true. The caller sees no difference between an existing match and a
        /// newly written mapping.
        /// </summary>
        [WebMethod]//判断供应商料号
        public bool doMatchBtypeGoodsNo(string btypeid, string goodsid, string btypegoodsno)
        {

            using (Galbenia.Task.Task task = new Galbenia.Task.Task(D9.BLL.SessionManager.ConnectionString))
            {
                // This lookup matches on supplier and part number only. The @GoodsID parameter
                // added with it is not used in this statement.
                string sql = string.Format("select 1 from BD_Goods_NO where BTypeID =@BTypeID and GoodsNO = @GoodsNO");
                task.AddParameter("@GoodsID", goodsid);
                task.AddParameter("@BTypeID", btypeid);
                task.AddParameter("@GoodsNO", btypegoodsno);
                var o = task.ExecuteFirstRowSQL(sql);
                if (o != null)
                {
                    return true;
                }
                // Goods id "0" stops the method before anything is written, so no mapping is
                // stored for an empty goods row.
                if (goodsid == "0")
                {
                    return true;
                }
                // Updates the row if one exists and inserts it otherwise, so this path keeps at
                // most one part number for each goods and supplier pair.
                sql = string.Format(@"if exists(select 1 from BD_Goods_NO where GoodsID = @GoodsID and BTypeID = @BTypeID) UPDate BD_Goods_NO set GoodsNO = @GoodsNO where GoodsID = @GoodsID and BTypeID = @BTypeID else Insert Into BD_Goods_NO(BTypeID,GoodsID,GoodsNO) values(@BTypeID,@GoodsID,@GoodsNO)");

                task.AddParameter("@GoodsID", goodsid);
                task.AddParameter("@BTypeID", btypeid);
                task.AddParameter("@GoodsNO", btypegoodsno);
                task.ExecuteIntSQL(sql);
            }
            return true;

        }
protected override int GetDefaultWidth()
        {
            return 1235;
        }
    }
}
