/*
 * Serves the sale bill and sale order pages as hooks on the shared bill page base. SaleBill's
 * Initialize fills the Context with accounting type, layout width, the WeChat sub-merchant id and
 * permission flags. Its LoadBill handler turns the procedure's tables into a bill object, adds the
 * receivable balance in copy mode, masks the logistics partner name, attaches VIP card data and
 * groups serials by detail line. SaveBillPost extends the save result with VIP balances and, for
 * online-store bills saved as final, sends the linked store order number to the online shop.
 * SaleOrderBill supplies order defaults, a recycle-bin permission and a web method that puts an
 * order back into draft.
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
using D9.BLL.Bill.Sale;
using D9.BLL.Bill;
using D9.BLL.SysSet;
using D9.BLL.Login;

using D9.Model.Bill.Sale;
using D9.Interface.Model;
using D9.Model;
using D9.Common;
using D9.Model.Bill;
namespace D9.Bill.Sale
{
    [Galbenia.Web.Script.NeedLogin]
    [StructureMap.Pluggable("SaleBill")]
    public class SaleBill : BillPageParent<SaleBillModel>
    {
        public override void Initialize()
        {
            base.Initialize();

            // The accounting type defaults to 1 when the setting is absent.
            this.Context["AccountType"] = ConfigData.GeteValue<int>(
                D9.Model.ConfigKey.SalSet_AccountingType, 1);

            // The last column width is DefaultWidth minus 570 when the bill is posted or comes
            // from the online store, and minus 655 otherwise. With a width of 1235 this gives 665
            // or 580. Both flags must read exactly "True".
            this.Context["LastLineWidth"] = (this.Context["IsPosted"].ToString() == "True" //已审核
                            || ("" + this.Context["IsOS"]) == "True") //商城单据
                            ? Convert.ToInt32(this.Context["DefaultWidth"].ToString()) - 570
                            : Convert.ToInt32(this.Context["DefaultWidth"].ToString()) - 655;

            // The sub-merchant id defaults to an empty string when it is not configured.
            this.Context["SubMchID"] = D9.BLL.SysSet.WXConfigData.GeteValue(D9.Model.SysSet.WXConfigKey.SubMchID, "");
            // One permission check drives both receivable total flags, so they are shown or hidden
            // together.
            bool hasDlg = OperatorLimit.GetLimit(1711310);
            this.Context["ShowBeforeArTotal"] = hasDlg;
            this.Context["ShowCurArTotal"] = hasDlg;
            // ModifyOrderPrice and CostLimit each come from a separate permission check.
            this.Context["ModifyOrderPrice"] = OperatorLimit.GetLimit(1330610);
            // Cost access here is true only while the bill is unposted and the permission is held.
            // BindLimit writes this key again without the posted check, so the value that stays
            // depends on the order in which the base calls the two.
            this.Context["CostLimit"] = ("" + this.Context["IsPosted"] != "True" && OperatorLimit.GetLimit(1131610));
        }

        protected override void SysConfig(ref IList<ConfigKey> configList, ref bool isBindContext)
        {
            base.SysConfig(ref configList, ref isBindContext);           
            // Nine sale settings are appended after the base list.
            configList.Add(D9.Model.ConfigKey.SalSet_SettleDateLessToday);
            configList.Add(D9.Model.ConfigKey.SalSet_AutoPrintSaleInvoice);
            configList.Add(D9.Model.ConfigKey.SalSet_AutoPrintSaleTicket);
            configList.Add(D9.Model.ConfigKey.SalSet_PrintPriceToInvoice);
            configList.Add(D9.Model.ConfigKey.SalSet_OSPrintPriceToInvoice);
            configList.Add(D9.Model.ConfigKey.SalSet_OSAutoPrintInvoice);
            configList.Add(D9.Model.ConfigKey.SalSet_PrintInvoice);
            configList.Add(D9.Model.ConfigKey.SalSet_OSSaveAfterPrint);
            configList.Add(D9.Model.ConfigKey.SalOrdSet_OutQtyOverOrderQtyCtrl);
        }

        /**获取当前Bill的类型id*/
        public override BillType GetBillType()
        {
            return BillType.SaleBill;
        }

        protected override void LoadBill(LoadBillParams billParams)
        {
            billParams.ProcedureName = "UP_PD_SellLoadBill";
            //某些系统会为客户相互保密
            billParams.OwnerLoadBilled += delegate(LoadBilledEventArgs data)
            {
                // The handler reads tables by position: 0 header, 1 details, 2 optional account
                // rows, 3 serials. An empty header row becomes an empty object.
                if(data.dtArry==null)
                {
                    data.BillData = new HashObject();
                    return;
                }

                var hashObj = DbHelper.DataTableFirstRowToObject(data.dtArry[0]);
                if (hashObj == null)
                {
                    hashObj = new HashObject();
                }
                IHashObject billObj = hashObj;
                billObj["BillType"] = (int)GetBillType();
                billObj["Details"] = DbHelper.DataTableToObjectList(data.dtArry[1]);
                // Copy mode recomputes the receivable as QmAR minus QmAP with nulls read as 0. For
                // example, QmAR 800 and QmAP 300 give 500. No partner row gives 0.
                if (pageParams != null && pageParams.ContainsKey("Type") && pageParams["Type"].ToString() == "Copy")
                {
                    using (DbHelper Task = new DbHelper(D9.BLL.SessionManager.ConnectionString))
                    {
                        string sql = @" SELECT isnull(QmAR ,0)- isnull(QmAP,0)  AS BeforeARTotal
                                                FROM  dbo.BD_ARAP 
                                                where  btypeid =@btypeid";
                        Task.AddParameter("@btypeid", billObj["BTypeID"]);
                        var rowBeforeARTotal = Task.SelectFirstRow(sql);
                        if (rowBeforeARTotal == null || rowBeforeARTotal.Count == 0)
                        {
                            billObj["BeforeARTotal"] = 0M;
                        }
                        else
                        {
                            billObj["BeforeARTotal"] = rowBeforeARTotal.GetValue("BeforeARTotal", 0M);
                        }
                    }
                }
                if (data.dtArry.Length > 2)
                {
                    billObj["MulAccount"] = DbHelper.DataTableToObjectList(data.dtArry[2]);
                }

                billObj["isLoad"] = true;
                data.BillData = billObj;
                // The logistics partner name becomes "***" only if the user lacks access to that
                // partner, its id is non-zero and the name key exists. An id of 0 is never masked.
                if (!new SaleBillBLL().HasBtypeLimit(D9.BLL.SessionManager.GetLoginUser().UserId, data.BillData.GetValue("LogistBtypeID", 0)) && data.BillData.GetValue("LogistBtypeID", 0) != 0 && data.BillData.ContainsKey("LogistBtypeName")) data.BillData["LogistBtypeName"] = "***";

                //加载会员卡信息: 优惠  抵扣
                if (billObj["VipCardID"].ToString() != "0")
                {
                    // A non-zero card id loads one row joining the card with its card type
                    // (balances, discount and deduction rules). Otherwise VipData is an empty
                    // object, so the client always finds the key.
                    using (DbHelper Task = new DbHelper(D9.BLL.SessionManager.ConnectionString))
                    {
                        string sql = @" SELECT v.VipCardID,v.BTypeID,v.Status,v.CentBalance,vt.IsDeduction,vt.DeductionCent,vt.DeductionTotal,vt.ULimitType,vt.LevelUpType,vt.PercentULimit,vt.TotolULimit,vt.Discount,
                                          Vt.TypeName,v.VipCardNO,V.VipName,v.CardHolder,v.MoneyBalance 
                                        FROM VS_VipCard v INNER JOIN VS_VipCardType Vt ON v.VipCardTypeID = Vt.VipCardTypeID
                                            WHERE v.VipCardID = @VipCardID ";
                        Task.AddParameter("@VipCardID", billObj["VipCardID"]);
                        billObj["VipData"] = Task.SelectFirstRow(sql);
                    }
                }
                else billObj["VipData"] = new HashObject();


                //加载序列号信息
                if (ConfigData.GeteValue(ConfigKey.SalSet_EnableSaleSerialsQtyCtrl, false))
                {
                    // Serials are matched to details by DID equal to BillDID, and SNQty is the
                    // match count, as on the return bill.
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
        
        /// <summary>
        /// 获取相应价格
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public IHashObject GetBtypePrice(string BtypeID)
        {
            // The SQL finds the operator's role, the partner's price level and that level's column
            // name. For levels 1 to 5 it reads the role's opp value for a level-specific
            // permission. An operator with no role gets 999. When a column name was found and the
            // value is non-zero, every goods price row is returned with that column as Price, plus
            // UnitID and GoodsNo. Otherwise the result is empty. A level outside 1 to 5 for a role
            // user, or a missing name row, also gives an empty result.
            using (Galbenia.Task.Task Task = new Galbenia.Task.Task(D9.BLL.SessionManager.ConnectionString))
            {
                IHashObject result = new HashObject();
                string SQLString = @"DECLARE @ColName VARCHAR(50) = '',@priceID INT = 0,@priceLimitVal INT = 0,@RoleID INT = 0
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
                Task.AddParameter("@BTypeID", BtypeID);
                Task.AddParameter("@OperatorID", D9.BLL.SessionManager.GetLoginUser().UserId);
                // The row set is wrapped under the key "Data".
                result["Data"] = Task.ExecuteSQL(SQLString);
                return result;
            }
        }

        /// <summary>
        /// Same behaviour as on the return bill: returns true on every path and writes nothing when
        /// the number is already used for this partner or the goods id is "0"; otherwise it updates
        /// or inserts the partner's number for the goods.
        /// </summary>
        [WebMethod]
        //销售单：matchBtypeGoodsNo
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
        public override IResultData NewBill()
        {
            // The base new-bill data is kept, and only FreightType is set to 0.
            IResultData data = base.NewBill();
            var def1 = ((HashObject)data.Data);
            def1["FreightType"] = 0;

            return data;
        }

        protected override int GetMenuId()
        {
            return 1003;
        }

        protected override void BindLimit()
        {
            base.BindLimit();
            // These two keys go straight into Context, not into the Limits object.
            Context["SaleOrdLimit"] = OperatorLimit.GetLimit(1310010);
            Context["CostLimit"] = OperatorLimit.GetLimit(1131610);

        }

        public string ConnectionString { get; set; }

        protected override IResultData SaveBillPost(SaleBillModel bill)
        {
            // The base save result's CustomData is read as a hash object and extended with the
            // draft flag and the two point values of the bill.
            IResultData result = base.SaveBillPost(bill);
            var _Data = (IHashObject)result.CustomData;
            _Data["IsDraft"] = bill.IsDraft;
            _Data["ExchangeCent"] = bill.ExchangeCent;
            _Data["DeductionCent"] = bill.DeductionCent;

            #region 保存成功了 且使用会员卡保存，返回文字提示用，弹框消息--卡号，储值余额，积分余额
            // The balance note is added only for a successful final save with a card. It appends
            // the card number, points balance and stored-value balance to the existing msg text.
            if (bill.VipCardID != 0 && bill.IsDraft == 0 && result.IsSuccess)
            {
                IHashObject hObj = GetVipCardInfo(bill.VipCardID);
                _Data["msg"] += string.Format("\n\n您的会员卡({0})目前积分余额是：{1}  储值余额：{2}", hObj["VipCardNO"], hObj["CentBalance"],Convert.ToDouble(hObj["MoneyBalance"]));
            }
            #endregion
            result.CustomData = _Data;
            // An online-store bill saved as final and successfully has its store order number
            // looked up in OS_BillRelation, matched by bill number and BillTypeID 201. That number
            // is sent as sendVchCodes, with empty backVchCodes, through the shop API call.
            if (bill.IsOS == 1 && bill.IsDraft == 0)  // 来源是OS 的单据，当单据转正后推在线商城
            {
                if (result.IsSuccess)  //保存成功 回传内部单据信息给在线商城
                {
                    var reqModel = new MyGJP.SDK.InterfaceHandle.EShopOrderPost();
                    var msg = new MyGJP.SDK.InterfaceEntity.EShopOrderPostEntity();
                    msg.sendVchCodes = "";
                    using (DbHelper dao = new DbHelper(D9.BLL.SessionManager.ConnectionString))
                    {
                        dao.AddParameter("@BillNO", bill.BillNo);
                        var mods = dao.SelectFirstRow("SELECT OSBillNo FROM dbo.OS_BillRelation WHERE BillNo=@billNo AND BillTypeID=201");
                        string osBillNo = mods["OSBillNo"].ToString();
                        msg.sendVchCodes = osBillNo;
                        msg.backVchCodes = "";
                    }
                    reqModel.CallApi(msg);
                }
            }
            return result;            
        }

        protected override int GetDefaultWidth()
        { 
            return 1235; 
        }
        #region
        /// <summary>
        /// Returns the card's points balance, stored-value balance and card number. SaveBillPost
        /// uses them for the save message.
        /// </summary>
        public IHashObject GetVipCardInfo(int vipCardID)
        {
            using (DbHelper db = new DbHelper(D9.BLL.SessionManager.ConnectionString ))
            {
                return db.SelectFirstRow("SELECT CentBalance,MoneyBalance,VipCardNO FROM VS_VipCard WHERE VipCardID = " + vipCardID);
            }
        }
        #endregion

    }




    /// <summary>
    /// The order page runs on the same base as SaleBill but has no plugin name attribute.
    /// </summary>
    [Galbenia.Web.Script.NeedLogin]
    public class SaleOrderBill : BillPageParent<SaleOrderBillModel>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Cost access here depends only on the permission, with no posted check.
            Context["CostLimit"] = OperatorLimit.GetLimit(1131610);

        }
        public override BillType GetBillType()
        {
            return BillType.SaleOrderBill;
        }

        public override IResultData NewBill()
        {
            IResultData data = base.NewBill();
            HashObject _Data = data.Data as HashObject;
            // New orders start with today's date and time as delivery date and an empty barcode.
            _Data["DlvDate"] = DateTime.Now;
            _Data["BarCode"] = string.Empty;
            return data;
        }

        protected override void SysConfig(ref IList<ConfigKey> configList, ref bool isBindConfig)
        {
            base.SysConfig(ref configList, ref isBindConfig);
            // Four sale settings are appended after the base list.
            configList.Add(D9.Model.ConfigKey.SalSet_OSPrintPriceToInvoice);
            configList.Add(D9.Model.ConfigKey.SalSet_AutoPrintSaleTicket);
            configList.Add(D9.Model.ConfigKey.SalSet_AutoPrintSaleInvoice);
            configList.Add(D9.Model.ConfigKey.SalSet_SettleDateLessToday);
        }

        protected override void LoadBill(LoadBillParams billParams)
        {
            // Only the procedure is named and no load handler is attached, so the loaded data is
            // shaped by the base alone.
            billParams.ProcedureName = "UP_PD_QuerySellOrdBill";
        }

        /**获取相应权限参数---回收站*/     
        protected override void BindLimit()
        {
            base.BindLimit();

            // Rec is set in Context and copied into the Limits object, so both places carry the
            // same value.
            HashObject limits = (HashObject)Context["Limits"];       
            if (D9.BLL.SessionManager.GetLoginUser().UserId == 1) //admin 所有权限
            {
                Context["Rec"] = true;
            }
            else
            {
                int[] jurIDs = { 1610112, 1610113 };   // 删除 回收站
                IHashObject canOper = OperatorLimit.GetLimit(OperatorLimit.LimitKey.jurID, jurIDs);
                // Either of the two permissions is enough to grant Rec.
                Context["Rec"] = Convert.ToBoolean(canOper["1610112"]) || Convert.ToBoolean(canOper["1610113"]);
            }
            limits["Rec"] = Context["Rec"];
            Context["Limits"] = limits;
        }

        ///<summary>
        /// 取消单据的确认状态
        /// <param name="billCode">单据编号</param>
        ///</summary>
        [WebMethod]
        public void CancelConfirmStatus(string billCode)
        {
            // Sets IsDraft to 1 on every order with this bill code. If no row matches, nothing
            // changes and no error is raised.
            string sql = string.Format(@"UPDATE PD_SellOrdBill SET IsDraft = {0} WHERE BillCode = @BillCode",1);
            using (var Task = new Galbenia.Task.Task(D9.BLL.SessionManager.ConnectionString ))
            {
                Task.AddParameter("@BillCode", billCode);
                Task.ExecuteNonQuerySQL(sql);
            }
        }

        /// <summary>
        /// Same goods-number matching as on the sale bill: returns true on every path and writes
        /// only when the number is unused for this partner and the goods id is not "0".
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

        /// <summary>
        /// Menu id of the sale order page, used by the base class.
        /// </summary>
        protected override int GetMenuId()
        {
            return 1001;
        }

    }
    
}
