/*
 * Sales-return bill page logic, driven by the base bill page through its overrides. Initialize and
 * BindLimit put permission flags into Context. SysConfig asks for workflow and WeChat config keys.
 * LoadBill registers a callback that turns the stored procedure's result tables into a single bill
 * object. After a successful non-draft save, SaveBillPost sends the linked external shop bill
 * number to an order interface. The web methods are called directly by the page: price lookup by a
 * trading unit's price level, a check on WeChat refund amounts, and saving a unit-specific goods
 * number.
 */
using System;
using System.Collections.Generic;
using StructureMap;
using Galbenia.Web.Script;
using D9.Common;
using D9.BLL.Login;
using D9.BLL;
using D9.BLL.SysSet;
using Galbenia.Web.Ajax;
using D9.Model.SysSet;
using Galbenia.Task;
using D9.Model;
using D9.Interface.Model;
using D9.Model.Bill;

namespace D9.Bill.Sale
{
    /// <summary>销售退货单</summary> 
    [PluggableAttribute("SaleBackBill"), NeedLogin()] 
    public class SaleBackBill : BillPageParent<D9.Model.Bill.Sale.SaleBackBillModel>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Provisional value; it is set again at the end of this method, with the posted state
            // taken into account.
            Context["CostLimit"] = OperatorLimit.GetLimit(1131610);
            // Falls back to an empty string when no SubMchID is configured.
            Context["SubMchID"] = WXConfigData.GeteValue(WXConfigKey.SubMchID, "");
            // One permission controls both the before-balance and the current-balance displays.
            bool ShowBeforeArTotal = D9.BLL.Login.OperatorLimit.GetLimit(1711310);
            Context["ShowBeforeArTotal"] = ShowBeforeArTotal;
            Context["ShowCurArTotal"] = ShowBeforeArTotal;
            // Cost is editable only on an unposted bill. IsPosted is compared as the text "True",
            // so any other value, such as "False", counts as unposted.
            Context["CostLimit"] = Context["IsPosted"].ToString() != "True" && BLL.Login.OperatorLimit.GetLimit(1131610);
        }

        /// <summary>系统配置</summary> 
        protected override void SysConfig(ref IList< ConfigKey> configList, ref bool isBindContext)
        {
            // The base keys are added first, and the workflow and WeChat keys are appended after
            // them.
            base.SysConfig(ref configList, ref isBindContext);
            configList.Add(ConfigKey.WorkFlow_Sale_Back);//添加销售退货单工作流配置信息
            configList.Add(ConfigKey.WorkFlow_Enable);//添加工作流启用配置信息
            configList.Add(ConfigKey.WorkFlow_Sale_Back_Audit);//销售退货单工作流明细配置信息
            configList.Add(ConfigKey.WorkFlow_Sale_Back_Judge);//添加销售退货单工作流条件配置信息
            configList.Add(ConfigKey.WorkFlow_Sale_Back_Role);//添加销售退货单工作流角色
            configList.Add(ConfigKey.WX_Sign);
            configList.Add(ConfigKey.WX_SignMode);
        }


        
        public override D9.Model.Bill.BillType GetBillType()
        {
            return BillType.SaleBackBill;
        }
 
        protected override void LoadBill(LoadBillParams billParams)
        {
            // The tables are read by position: [0] header, [1] details, [2] multiple accounts when
            // present, and [3] serial numbers when that option is on.
            billParams.ProcedureName = "UP_PD_QuerySaleBackBillData";
            
            // This callback runs once the procedure's tables are available, and it must leave
            // data.BillData set.
            billParams.OwnerLoadBilled += (data) => {
  
                // With no tables at all, the client gets an empty bill object and nothing else is
                // built.
                if (data.dtArry == null)
                {
                    data.BillData = new HashObject();
                    return;
                }
                IHashObject billData = DbHelper.DataTableFirstRowToObject(data.dtArry[0]);
                // An empty header table gives null, so a fresh object is used and the key
                // assignments below still work.
                if (billData == null) billData = new HashObject();
                // 单据主信息
                billData["BillType"] = (int)GetBillType();
                // 单据详细
                billData["Details"] = DbHelper.DataTableToObjectList(data.dtArry[1]);

                //是否是复制单据
                if (pageParams != null && pageParams.ContainsKey("Type") && pageParams["Type"].ToString() == "Copy")
                {
                    //获取往来单位余额
                    using (DbHelper helper = new DbHelper(SessionManager.ConnectionString))
                    {
                        // Balance is receivable minus payable, with nulls read as 0. For example,
                        // QmAR 500 and QmAP 120 give 380. This lookup runs only when the bill is
                        // opened as a copy.
                        string sql = " SELECT isnull(QmAR ,0)- isnull(QmAP,0)  AS BeforeARTotal\r\n" +
                                                "                                                FROM  dbo.BD_ARAP \r\n" +
                                                "                                                where  btypeid =@btypeid";
                        helper.AddParameter("@btypeid", billData["BTypeID"]);
                        var ar = helper.SelectFirstRow(sql);
                        // If the unit has no BD_ARAP row, the balance is 0.
                        if (ar == null || ar.Count == 0)
                        {
                            billData["BeforeARTotal"] = 0.0M;
                        }
                        else
                        {
                            billData["BeforeARTotal"] = ar.GetValue("BeforeARTotal", 0.0M);
                        }
                    }
                }

                // The accounts table is optional, so it is read only when a third table came back.
                if (data.dtArry.Length > 2)
                {
                    billData["MulAccount"] = DbHelper.DataTableToObjectList(data.dtArry[2]);
                }

                // isLoad tells the client that this object came from loading a saved bill.
                billData["isLoad"] = true;
                data.BillData = billData;

                //会员标记
                if (billData["VipCardID"].ToString() != "0")
                {
                    // A VipCardID other than "0" means a member card is attached, so the card and
                    // its card-type rules are read into VipData. Otherwise VipData is an empty
                    // object, which keeps the key present for the client.
                    using (DbHelper ts = new DbHelper(SessionManager.ConnectionString))
                    {
                        String sql =
                            " SELECT v.VipCardID,v.BTypeID,v.Status,v.CentBalance,vt.IsDeduction,vt.DeductionCent,vt.DeductionTotal,vt.ULimitType,vt.LevelUpType,vt.PercentULimit,vt.TotolULimit,vt.Discount,\r\n"+
                            "                                            Vt.TypeName,v.VipCardNO,V.VipName,v.CardHolder \r\n" +
                            "                                        FROM VS_VipCard v INNER JOIN VS_VipCardType Vt ON v.VipCardTypeID = Vt.VipCardTypeID\r\n" +
                            "                                            WHERE v.VipCardID = @VipCardID ";
                        ts.AddParameter("@VipCardID", billData["VipCardID"]);
                        billData["VipData"] = ts.SelectFirstRow(sql);
                    }
                }
                else
                {
                    billData["VipData"] = new HashObject();
                }
                //序列号
                if (ConfigData.GeteValue(ConfigKey.OpenSerNum, false))
                {
                    // The serial table at index 3 is read only when OpenSerNum is enabled; the
                    // setting defaults to false.
                    IHashObjectList hoList = DbHelper.DataTableToObjectList(data.dtArry[3]);

                    // Each detail row is matched against every serial row by comparing DID with
                    // BillDID as integers.
                    foreach (var item in (IHashObjectList)billData["Details"])
                    {

                        var list = new HashObjectList();
                        foreach (IHashObject data1 in hoList)
                        {
                            // For example, a detail with DID 7 and three serial rows whose BillDID
                            // is 7 ends with SNQty 3 and those three serials.
                            if (Convert.ToInt32(item["DID"]) == Convert.ToInt32(data1["BillDID"]))
                            {
                                IHashObject itm = new HashObject();
                                itm["Serial"] = data1["Serial"];
                                itm["Remark"] = data1["Remark"];
                                list.Add(itm);
                            }
                        }
                        // A detail with no matching serials gets SNQty 0 and an empty list.
                        item["SNQty"] = list.Count;
                        item["Serials"] = list;
                    }
                }

            };
        }

        [WebMethod]
        public IHashObject GetBtypePrice(string btypeID)
        {
            // The SQL takes the price column name from the unit's price level. It reads the
            // operator role's permission value for levels 1 to 5, or uses 999 when the operator
            // has no role. If the column name is non-empty and the permission value is nonzero, it
            // returns every goods price in that column with UnitID and GoodsNo. Otherwise it
            // returns an empty set shaped like BD_Goods_Price. A level outside 1 to 5 leaves the
            // value at 0 and gives the empty set.
            using (Task ts = new Task(SessionManager.ConnectionString))
            {
                HashObject result = new HashObject();
                string sqlstr = @"DECLARE @ColName VARCHAR(50) = '',@priceID INT = 0,@priceLimitVal INT = 0,@RoleID INT = 0
	                            SET @RoleID = (select RoleID from SS_Oper_Role where OperID = @OperatorID)
	                            SET @priceID = (SELECT PriceLvl FROM BD_Btype WHERE BTypeID = @BTypeID)
	                            SET @colName = (SELECT ColName FROM BD_PriceName WHERE PriceID = @priceID)
	
	                            IF @RoleID IS NOT NULL
	                            BEGIN
		                            IF @priceID = 1
			                            SET @priceLimitVal = (select opp from SS_Role_Jur WHERE RoleID = @RoleID AND JurID = 1131010)
		                            ELSE IF @priceID = 2
			                            SET @priceLimitVal = (select opp from SS_Role_Jur WHERE RoleID = @RoleID AND JurID = 1131110)
		                            ELSE IF @priceID = 3
			                            SET @priceLimitVal = (select opp from SS_Role_Jur WHERE RoleID = @RoleID AND JurID = 1131210)
		                            ELSE IF @priceID = 4
			                            SET @priceLimitVal = (select opp from SS_Role_Jur WHERE RoleID = @RoleID AND JurID = 1131310)
		                            ELSE IF @priceID = 5
			                            SET @priceLimitVal = (select opp from SS_Role_Jur WHERE RoleID = @RoleID AND JurID = 1131410)
	                            END
	                            ELSE
		                            SET @priceLimitVal = 999
	                            IF @ColName <> '' AND @priceLimitVal <> 0
		                            EXEC(' SELECT ' + @ColName + '[Price],UnitID,goods.GoodsNo FROM BD_Goods_Price price 
		                            INNER JOIN BD_Goods goods ON price.GoodsID = goods.GoodsID ')
	                            ELSE
		                            EXEC('SELECT * FROM BD_Goods_Price WHERE 1 = 0 ')";
                ts.AddParameter("@BTypeID", btypeID);
                // The operator is the current login user, not a value from the client.
                ts.AddParameter("@OperatorID", SessionManager.GetLoginUser().UserId);
                // The query result is wrapped under "Data" in the returned object.
                result["Data"] = ts.ExecuteSQL(sqlstr);

                return result;
            }
        }

        protected override void BindLimit()
        {
            base.BindLimit();
            // The base method has already built the Limits object, and two more flags are added to
            // it here.
            IHashObject item = (IHashObject)Context["Limits"];
            int giftLimit = 1710510;
            item["giftLimit"] = OperatorLimit.GetLimit(giftLimit);
            int saleViewLimit = 1310110;
            item["SaleBillViewLimit"] = OperatorLimit.GetLimit(saleViewLimit);
            Context["Limits"] = item;
        }

        protected override int GetMenuId()
        {
            // Menu id supplied to the base page.
            return 1004;
        }

        /// <summary>
        /// 保存成功后修改订单状态
        /// </summary>
        /// <param name="bill">保存成功后回调函数返修改订单状态</param>
        protected override IResultData SaveBillPost(D9.Model.Bill.Sale.SaleBackBillModel bill)
        {
            // The base save runs first. Its CustomData is treated as an IHashObject and extended
            // with the draft flag and the two point values the client reads back.
            IResultData result = base.SaveBillPost(bill);
            IHashObject customData =(IHashObject)result.CustomData;
            customData["IsDraft"] = bill.IsDraft;
            customData["ExchangeCent"] = bill.ExchangeCent;
            customData["DeductionCent"] = bill.DeductionCent;
            result.CustomData = customData;
            // The external order call happens only for bills with IsOS 1 that are not drafts and
            // were saved successfully.
            if (bill.IsOS == 1 && bill.IsDraft == 0 && result.IsSuccess)
            {
                //E店退货取消订单
                MyGJP.SDK.InterfaceHandle.EShopOrderPost shopOrderInterface = new MyGJP.SDK.InterfaceHandle.EShopOrderPost();
                MyGJP.SDK.InterfaceEntity.EShopOrderPostEntity shopOrderEntity = new MyGJP.SDK.InterfaceEntity.EShopOrderPostEntity();
                shopOrderEntity.backVchCodes = string.Empty;
                using (DbHelper helper = new DbHelper(SessionManager.ConnectionString))
                {
                    helper.AddParameter("@BillNO", bill.BillNo);
                    // The linked external bill number is read from OS_BillRelation for this bill
                    // with BillTypeID 202, and it is sent as the return codes with empty send
                    // codes.
                    string backInfo = helper.SelectFirstRow("SELECT OSBillNo FROM dbo.OS_BillRelation WHERE BillNo=@billNo AND BillTypeID=202")["OSBillNo"].ToString();
                    shopOrderEntity.backVchCodes = backInfo;
                    shopOrderEntity.sendVchCodes = string.Empty;
                }
                // The method returns the save result, not anything from CallApi.
                shopOrderInterface.CallApi(shopOrderEntity);
            }
            
            return result;
        }

        /// <summary>
        /// Checks a WeChat refund against the referenced sale bill's WeChat payment: BillTypeID
        /// 201, PayStatus 1, Red not 2. Only the first matching row is used.
        /// </summary>
        [WebMethod, NeedSyncProxy]
        public IResultData CheckWXRefundTotal(string sellBillCode, decimal total)
        {
            IResultData result = new ResultData();
            string sql = @" select a.Total as Total from PD_WeiXinAccounts a Inner Join PD_SellBill b on a.BillNo = b.BillNo where BillTypeID = 201 and b.BillCode = @SellBillCode and PayStatus = 1 And Red<>2 ";
            using (DbHelper helper = new DbHelper(SessionManager.ConnectionString))
            {
                helper.AddParameter("@SellBillCode", sellBillCode);
                System.Data.DataRow row = helper.ExecuteFirstRowSQL(sql);
                // Without a paid WeChat record, refunding to the WeChat account is refused.
                if (row == null)
                {
                    result.IsSuccess = false;
                    result.CustomData = "引用的销售单没有成功的微信支付记录，不能选择微信账户退款";
                    return result;
                }
                // Equal amounts pass. For example, with 100 paid, a refund of 100 succeeds and
                // 100.01 fails.
                if (total > Convert.ToDecimal(row["Total"].ToString()))
                {
                    result.IsSuccess = false;
                    result.CustomData = "填入的微信账户退款金额大于引用的销售单微信支付金额，请重新填写";
                    return result;
                }
                result.IsSuccess = true;
            }
            return result;
        }

        /// <summary>
        /// 更新往来编码商品编码
        /// </summary>
        [WebMethod]
        public bool doMatchBtypeGoodsNo(string btypeid, string goodsid, string btypegoodsno)
        {

            // Returns true on every path; the result only tells the caller that the request was
            // handled.
            using (Task taskSql = new Task(SessionManager.ConnectionString))
            {
                #region 往来单位商品存在，则不更新
                string sql = string.Format(@"select 1 from BD_Goods_NO where BTypeID =@BTypeID and GoodsNO = @GoodsNO");
                taskSql.AddParameter("@GoodsID", goodsid);
                taskSql.AddParameter("@BTypeID", btypeid);
                taskSql.AddParameter("@GoodsNO", btypegoodsno);
                // If this goods number already exists for the unit, on any goods, nothing is
                // written.
                var k = taskSql.ExecuteFirstRowSQL(sql);
                if (k != null)
                {
                    return true;
                }
                // GoodsID "0" means there is no goods to link, so nothing is written.
                if (goodsid == "0")
                {
                    return true;
                }
                #endregion

                #region 更新往来编码商品编码

                // Upsert keyed by GoodsID and BTypeID: an existing row gets the new number,
                // otherwise a row is inserted.
                sql = string.Format(@"if exists(select 1 from BD_Goods_NO where GoodsID = @GoodsID and BTypeID = @BTypeID) UPDate BD_Goods_NO set GoodsNO = @GoodsNO where GoodsID = @GoodsID and BTypeID = @BTypeID else Insert Into BD_Goods_NO(BTypeID,GoodsID,GoodsNO) values(@BTypeID,@GoodsID,@GoodsNO)");
                taskSql.AddParameter("@GoodsID", goodsid);
                taskSql.AddParameter("@BTypeID", btypeid);
                taskSql.AddParameter("@GoodsNO", btypegoodsno);
                taskSql.ExecuteIntSQL(sql);
                #endregion

                return true;
            }
        }

        protected override int GetDefaultWidth()
        {
            // Default page width supplied to the base page.
            return 1235;
        }
    }
}
