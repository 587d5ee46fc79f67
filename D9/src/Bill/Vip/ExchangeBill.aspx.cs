/*
 * Backs the exchange bill page. It chooses which lookup control the page shows, fills a new bill
 * from a member card passed in the page parameters, and rebuilds a saved bill from a stored
 * procedure's result tables. Initialize and NewBill test the same VipCardID condition, so a card
 * ID other than "0" both switches the control and loads that card into the new bill. LoadBill only
 * registers a handler, and the base class calls it with the returned tables.
 */
using System;
using System.Collections.Generic;
using Galbenia.Task;
using D9.BLL;
using D9.Common;
using D9.Model;
using D9.Model.Bill;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using D9.Interface.Model;
using D9.BLL.Vip;
using D9.Model.Bill.Stock;
using StructureMap;
using D9.BLL.SysSet;
using D9.Model.SysSet;
namespace D9.Bill.Vip
{
    [NeedLogin]
    [Pluggable("ExchangeBill")]
    public class ExchangeBill : BillPageParent<OtherOutBillModel>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Any VipCardID other than the string "0" selects the Employee control. A null
            // pageParams, a missing key or "0" falls back to Btype.
            this.Context["controlName"] = pageParams != null && pageParams.ContainsKey("VipCardID") && pageParams["VipCardID"].ToString() != "0" ? "Employee" : "Btype";
        }

        public override BillType GetBillType()
        {
            return BillType.SaleBill;
        }

        public override IResultData NewBill()
        {
            IResultData result = base.NewBill();

            if (pageParams != null && pageParams.ContainsKey("VipCardID") && pageParams["VipCardID"].ToString() != "0")
            {
                using (DbHelper task = new DbHelper(SessionManager.ConnectionString))
                {
                    // Returns one display summary plus the card number, a status text, the point
                    // balance and the card's Btype. Status 1 reads as in use, 2 as stopped, and
                    // any other value as lost. The inner joins mean a card with no matching card
                    // type or Btype returns no row.
                    string sql = @" SELECT Vt.TypeName+' 会员卡号：'+v.VipCardNO+' 会员名称：'+V.VipName+' 持卡人：'+CardHolder+' 积分余额：'+ CONVERT(VARCHAR,v.CentBalance) +' 储值余额：'+CONVERT(VARCHAR,CONVERT(FLOAT,v.MoneyBalance)) AS VipCardInfo,
                                v.VipCardNO,CASE WHEN STATUS=1 THEN '使用中' WHEN STATUS=2 THEN '已停用' ELSE '已挂失' END AS VipCardStatus,v.CentBalance,v.VipCardID,v.BTypeID,Btype.BTypeName
                                FROM VS_VipCard v INNER JOIN VS_VipCardType Vt ON v.VipCardTypeID = Vt.VipCardTypeID INNER JOIN BD_Btype Btype ON v.BTypeID = Btype.BTypeID
                                WHERE  v.VipCardID = @VipCardID ";

                    task.AddParameter("@VipCardID", pageParams["VipCardID"]);

                    var row = task.SelectFirstRow(sql);
                    // With no row, the new bill keeps the defaults from base.NewBill. Otherwise
                    // the row's columns are copied into the bill data.
                    if (row != null)
                    {
                        row.CopyTo(result.Data as IHashObject);
                    }
                }
            }

            return result;
        }

        protected override void LoadBill(LoadBillParams billParams)
        {
            //加载单据
            billParams.ProcedureName = "UP_PD_QueryExchangeBilllData";

            billParams.OwnerLoadBilled += data =>
            {
                //获取主表
                if (data.dtArry == null)
                {
                    // A null table array yields an empty bill instead of an exception further
                    // down.
                    data.BillData = new HashObject();
                    return;
                }

                // Table 0 is the header. If it has no row, an empty object is used so that
                // BillType and Details can still be set on it.
                var currentBill = DbHelper.DataTableFirstRowToObject(data.dtArry[0]) ?? new HashObject();

                currentBill["BillType"] = (int)GetBillType();
                //获取明细表
                currentBill["Details"] = DbHelper.DataTableToObjectList(data.dtArry[1]);
                
                data.BillData = currentBill;

                //启用单据序列号后
                if (ConfigData.GeteValue<bool>(ConfigKey.EnableDetailSerial))
                {
                    // Table 2 holds serial rows, and each is matched to a detail where its BillDID
                    // equals the detail's DID. For example, a detail with DID 7 and three serial
                    // rows with BillDID 7 gets SNQty 3 and a Serials list of three Serial/Remark
                    // pairs.
                    IHashObjectList bill_d_SNObjectList = DbHelper.DataTableToObjectList(data.dtArry[2]);
                    foreach (IHashObject billDetail in (IHashObjectList)(currentBill["Details"]))
                    {
                        IHashObjectList snList = new HashObjectList();
                        foreach (IHashObject snItem in bill_d_SNObjectList)
                        {
                            if (Convert.ToInt32(billDetail["DID"]) == Convert.ToInt32(snItem["BillDID"]))
                            {
                                IHashObject sn = new HashObject();
                                sn["Serial"] = snItem["Serial"];
                                sn["Remark"] = snItem["Remark"];
                                snList.Add(sn);
                            }
                        }
                        // A detail with no matching serial row still gets SNQty 0 and an empty
                        // Serials list, so the client can read both keys on every line.
                        billDetail["SNQty"] = snList.Count;
                        billDetail["Serials"] = snList;
                    }
                }
            };
        }

        protected override void BindLimit()
        {
            base.BindLimit();

            bool edit = Convert.ToBoolean(((IHashObject)this.Context["Limits"])["Edit"]);
        }

        protected override int GetMenuId()
        {
            return 5004;
        }
    }
}
