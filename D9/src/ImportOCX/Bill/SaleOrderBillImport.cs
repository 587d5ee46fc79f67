/*
 * Validates imported sale order rows and fills in derived values. BillProcess checks a header:
 * delivery date, partner code and inbound warehouse. It then stores the header warehouse and
 * zeroes the running totals. DetailProcess checks each detail line's properties, unit, warehouse,
 * gift flag and discount, computes the line's prices and amounts, and adds them to the totals
 * written back onto the bill. The header must therefore be processed before its details. Every
 * failure returns returnid -2 with a message, and success returns returnid 0.
 */
using Galbenia.Web.Script;
using D9.ApiUtils.Utils;
using D9.BLL;
using D9.BLL.BaseInfo;
using D9.Common;
using D9.Model.Bill;
using D9.Model.BaseInfo;
using StructureMap;
using System;


namespace D9.ImportOCX.Bill
{
    /// <summary>
    /// Registered under the key SaleOrderBill. Header totals live in static fields, so one import
    /// run fills them header by header; each thread keeps its own copy, shared across instances on
    /// that thread.
    /// </summary>
    [Pluggable("SaleOrderBill")]
    public class SaleOrderBillImport : ImportBillParent<SaleOrderBillModel, SaleOrderBillDetail>
    {
        /// <summary>
        /// 表体明细仓库ID---如果没有值则使用表头仓库
        /// </summary>
        [ThreadStatic]
        public static Int32 dWhsID = 0;
        /// <summary>
        /// 单据总数量
        /// </summary>
        [ThreadStatic]
        public static decimal BillQty = 0;
        /// <summary>
        /// 单据总的额
        /// </summary>
        [ThreadStatic]
        public static decimal BTDTotal = 0;
        /// <summary>
        /// 单据合计
        /// </summary>
        [ThreadStatic]
        public static decimal Total = 0;



        public override ImportResult BillProcess(SaleOrderBillModel bill, DbHelper db, int RowID, ConfigInfo inConfigInfo)
        {
            ImportResult iResult = new ImportResult();
            iResult = base.BillProcess(bill, db, RowID, inConfigInfo);
            // A -2 from the base check stops here; any other base result is replaced by this
            // method's own result.
            if (iResult.returnid == -2)
            {
                return iResult;
            }

            String msg = null;
            #region 基本数据检查


            if (string.IsNullOrEmpty(bill.DlvDate.ToString())) //交货日期
            {
                msg = "交货日期不能为空！";
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = msg };
            }
            // A delivery date equal to the bill date passes; only an earlier one is rejected.
            if (bill.DlvDate < bill.BillDate)
            {
                msg = "交货日期必须>=业务日期！";
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = msg };
            }
            if (String.IsNullOrEmpty(bill.BTypeCode))
            {
                msg = "往来单位编码不能为空！";
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = msg };
            }

            // BTypeCheck fills BTypeID and BTypeName through out parameters and returns a message
            // only on failure.
            msg = check.BTypeCheck(bill.BTypeCode, out bill.BTypeID, out bill.BTypeName); //检查往来单位
            if (msg != null)
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = msg };
            }


            if (String.IsNullOrEmpty(bill.WhsNO))
            {
                msg = "仓库编码不能为空！";
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = msg };
            }
            // The header warehouse is checked as an inbound warehouse and resolved into
            // bill.WhsID.
            msg = check.KTypeCheck(bill.WhsNO, out bill.WhsID, InOutType.In, inConfigInfo); //进仓 仓库检查
            if (msg != null)
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = msg };
            }
            // This point is reached only after every header check passes. It stores the header
            // warehouse as the default for detail rows and starts this bill's totals at zero.
            dWhsID = bill.WhsID;
            BillQty = 0;
            BTDTotal = 0;
            Total = 0;

            #endregion
            return new ImportResult { rowid = RowID, returnid = 0, errmsg = "表头验证通过！" }; ;
        }

        public override ImportResult DetailProcess(SaleOrderBillModel bill, SaleOrderBillDetail detail, DbHelper db, int RowID, ConfigInfo inConfigInfo)
        {
            ImportResult iResult = new ImportResult();
            iResult = base.DetailProcess(bill, detail, db, RowID, inConfigInfo);
            if (iResult.returnid == -2)
            {
                return iResult;
            }

            String msg = null;
            #region 基本数据检查
            // Property values are checked only when PropertyM is on and at least one of the two
            // values is non-empty.
            if (inConfigInfo.PropertyM)
            {
                if (!string.IsNullOrEmpty(detail.Ppt1Value) || !string.IsNullOrEmpty(detail.Ppt2Value))//颜色值或者尺码不为空
                {
                    msg = check.GoodsPptCheck(detail.GoodsID, detail.Ppt1Value, detail.Ppt2Value, out detail.Ppt1ID, out detail.Ppt2ID, inConfigInfo);  //检查商品属性
                    if (msg != null)
                    {
                        return new ImportResult { rowid = RowID, returnid = -2, errmsg = msg };
                    }
                }
            }
            // Only the exact empty string takes unit 1, and this branch leaves Convfactor as it
            // was for the BSQty calculation below. A null UnitName goes to UnitCheck instead.
            if (detail.UnitName == "")
            {
                detail.UnitID = 1;
            }
            else
            {
                msg = check.UnitCheck(detail.UnitName, detail.GoodsID, out detail.UnitID, out detail.Convfactor); //检查单位是否存在
                if (msg != null)
                {
                    return new ImportResult { rowid = RowID, returnid = -2, errmsg = msg };
                }
            }



            // A detail warehouse code is used only when UseMultiWhs is on. Otherwise the header
            // warehouse applies, even if the row names one.
            if (!String.IsNullOrEmpty(detail.DetailWhsNO) && inConfigInfo.UseMultiWhs)
            {
                msg = check.KTypeCheck(detail.DetailWhsNO, out detail.WhsID, InOutType.In, inConfigInfo); //进仓 仓库检查
                if (msg != null)
                {
                    return new ImportResult { rowid = RowID, returnid = -2, errmsg = msg };
                }
            }
            else
            {
                detail.WhsID = dWhsID;
            }

            // "是" marks a gift, while "否", null or empty mark a non-gift; any other text is
            // rejected.
            if (detail.GiftStr == "是" || detail.GiftStr == "否") //是否赠品检查
            {
                if (detail.GiftStr == "是")
                {
                    detail.Gift = true;
                }
                else
                {
                    detail.Gift = false;
                }
            }
            else if (string.IsNullOrEmpty(detail.GiftStr))
            {
                detail.Gift = false;
            }
            else
            {
                msg = "是否为赠品只能填入是或否！";
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = msg };
            }

            #region  赠品规则检查
            if (detail.Gift)
            {
                // A gift row must have a price of exactly 0.
                if (detail.Price != 0)  //赠品单价不为0时给出提示
                {
                    msg = "单价不为0时不允许为赠品！";
                    return new ImportResult { rowid = RowID, returnid = -2, errmsg = msg };
                }
            }
            #endregion


            // Discount is a multiplier where 1 means no discount. With sale discount disabled, 0.9
            // is rejected but 1 passes. Values from 0 to 10 inclusive get past the range check
            // below.
            if (!inConfigInfo.UseSaleDiscount && detail.Discount < 1)
            {
                msg = "未启用销售折扣不允许录入扣率！";
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = msg };
            }
            if (detail.Discount > 10 || detail.Discount < 0)
            {
                msg = "折扣范围只可允许数据大于0小于10之间！";
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = msg };
            }



            #endregion

            ApiLogs.Debug("获取商品条码");
            check.GetGoodsBarCode(detail.GoodsID, out detail.BarCode); //获取商品条码

            ApiLogs.Debug(detail.BarCode);

            //根据商品  含税单价等信息重新计算 金额税额 
            NewD9Settings dit = D9DitSettingsSession.GetDitSessionValue(); //保留小数位
            // Worked example with two decimals throughout: Price 10, Discount 0.9, TaxRate 13, Qty
            // 3 and Convfactor 2 give DiscPrice 9.00, TaxPrice 10.17, BSQty 6, Total 30.00 (from
            // the undiscounted price), DiscTotal 27.00, TaxTotal 30.51 and Tax 3.51. TaxRate is a
            // percentage.
            detail.DiscPrice = Math.Round((detail.Price) * (detail.Discount), dit.PriceDit); //折扣后单价-未税
            detail.TaxPrice = Math.Round((detail.DiscPrice) * (1 + (detail.TaxRate / 100)), dit.PriceDit); //结算含税单价
            detail.BSQty = Math.Round(detail.Qty * detail.Convfactor, dit.QtyDit);  //访问基本数量
            detail.Total = Math.Round(detail.Price * detail.Qty, dit.TotalDit); //金额
            detail.DiscTotal = Math.Round(detail.DiscPrice * detail.Qty, dit.TotalDit); //折后金额
            detail.TaxTotal = Math.Round(detail.TaxPrice * detail.Qty, dit.TotalDit); //含税金额
            detail.PriceID = -1;
            // Tax is the difference of the two rounded line totals, not rate times amount, so it
            // matches the displayed totals.
            detail.Tax = Math.Round(detail.TaxTotal - detail.DiscTotal, dit.TotalDit); //税额



            // The totals add Qty (not BSQty), the undiscounted Total and TaxTotal. A rejected row
            // returns earlier and is never counted. For example, rows with TaxTotal 30.51 and
            // 10.00 leave bill.Total at 40.51.
            BillQty = Math.Round(BillQty + detail.Qty, dit.QtyDit);
            BTDTotal = Math.Round(BTDTotal, dit.TotalDit) + Math.Round(detail.Total, dit.TotalDit); //计算单据金额
            Total = Math.Round(Total, dit.TotalDit) + Math.Round(detail.TaxTotal, dit.TotalDit);  //单据含税总金额

            // The bill is overwritten after every row, so it always holds the totals of the rows
            // accepted so far.
            bill.BillQty = Math.Round(BillQty, dit.QtyDit);
            bill.BTDTotal = Math.Round(BTDTotal, dit.TotalDit);
            bill.Total = Math.Round(Total, dit.TotalDit);

            //制单人ID--导入的人员ID

            bill.CreatorID = Convert.ToInt32(inConfigInfo.UserID);

            // The creator is set from the importing user's ID in inConfigInfo before success is
            // reported.
            return new ImportResult { rowid = RowID, returnid = 0, errmsg = "验证通过！" }; ;

        }

    }




}
