/*
 * Validates one imported purchase bill. BillProcess checks the header row and DetailProcess checks
 * each detail row; both first call the base-class version and stop if it returns -2. Each returns
 * -2 with a message on the first failing check and 0 when the row passes. Lookups go through the
 * base class's check object, and DetailProcess also works out the row's prices and amounts.
 * Thread-static fields carry the header warehouse and running totals from BillProcess to the
 * DetailProcess calls that follow, and those calls write the totals back onto the bill after every
 * row.
 */
using StructureMap;
using D9.Model.Bill;
using System;
using Galbenia.Web.Script;
using D9.Model;
using D9.Model.Bill.Buy;
using D9.Common;


namespace D9.ImportOCX.Bill
{
    /// <summary>
    /// Registers the class with StructureMap under the name BuyBill so it can be selected by that
    /// key.
    /// </summary>
    [Pluggable("BuyBill")]
    public class BuyBillImport : ImportBillParent<BuyBillModel, BuyBillDetail>
    {
        /// <summary>
        /// Static state kept per thread, separate from the sale import's. BillProcess resets it
        /// and every row adds to it, so a header must come before its rows.
        /// </summary>
        [ThreadStatic]
        public static int dWhsID;
        /// <summary>
        /// Running sum of the detail quantities (Qty, not the base quantity BSQty) for the current
        /// bill.
        /// </summary>
        [ThreadStatic]
        public static Decimal BillQty = 0;
        /// <summary>
        /// Running sum of each row's pre-discount amount, Total.
        /// </summary>
        [ThreadStatic]
        public static Decimal BTDTotal = 0;
        /// <summary>
        /// Running sum of each row's tax-inclusive amount, TaxTotal.
        /// </summary>
        [ThreadStatic]
        public static Decimal Total = 0;

        /// <summary>
        /// 保存表头验证
        /// </summary>
        /// <param name="bill">表头对象</param>
        /// <param name="db">数据基类</param>
        /// <param name="RowID">导入的当前行</param>
        /// <param name="inConfigInfo">导入配置信息</param>
        /// <returns></returns>
        public override ImportResult BillProcess(BuyBillModel bill, Galbenia.Web.Script.DbHelper db, int RowID, ConfigInfo inConfigInfo)
        {
            ImportResult result = new ImportResult();
            result = base.BillProcess(bill, db, RowID, inConfigInfo);
            // -2 is the failure code used throughout, and a base-class failure is passed on
            // unchanged.
            if (result.returnid == -2)
            {
                return result;
            }
            string errmsg = null;

            #region --- 表头 ---

            //是否开票
            if (string.IsNullOrEmpty(bill.IsInvoiceStr))
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = "是否开票不能为空！" };
            }
            else
            {
                // Only the exact text 是 or 否 is accepted, mapped to 1 or 0. Anything else,
                // including padded text, is rejected.
                if (bill.IsInvoiceStr == "是" || bill.IsInvoiceStr == "否")
                {
                    if (bill.IsInvoiceStr == "是")
                    {
                        bill.IsInvoice = 1;
                    }
                    else
                    {
                        bill.IsInvoice = 0;
                    }
                }
                else
                {
                    return new ImportResult { rowid = RowID, returnid = -2, errmsg = "是否开票只能填入是或否！" };
                }
            }

            #region --- 往来单位 [required] ---
            // IsNullOrEmpty also catches null here, which BTypeCheck's own empty-string test would
            // not.
            if (string.IsNullOrEmpty(bill.BTypeCode))
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = "往来单位编码不能为空！" };
            }
            errmsg = base.check.BTypeCheck(bill.BTypeCode, out bill.BTypeID, out bill.BTypeName);
            if (errmsg != null)
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = errmsg };
            }
            #endregion

            #region --- 采购仓库 ---
            if (string.IsNullOrEmpty(bill.WhsNO))
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = "仓库编码不能为空！" };
            }

            errmsg = base.check.KTypeCheck(bill.WhsNO, out bill.WhsID, InOutType.In, inConfigInfo);
            if (errmsg != null)
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = errmsg };
            }
            #endregion

            // The header warehouse is saved and the totals are reset only after every header check
            // has passed. Later rows use dWhsID when they have no warehouse of their own.
            dWhsID = bill.WhsID;
            BillQty = 0;
            BTDTotal = 0;
            Total = 0;
            #endregion

            return new ImportResult { rowid = RowID, returnid = 0, errmsg = "表头验证通过！" };
        }


        /// <summary>
        /// 保存表体验证
        /// </summary>
        /// <param name="bill">表头对象</param>
        /// <param name="detail">表体对象</param>
        /// <param name="db">数据基类</param>
        /// <param name="RowID">导入的当前行</param>
        /// <param name="inConfigInfo">导入配置信息</param>
        /// <returns></returns>
        public override ImportResult DetailProcess(BuyBillModel bill, BuyBillDetail detail, Galbenia.Web.Script.DbHelper db, int RowID, ConfigInfo inConfigInfo)
        {
            ImportResult result = new ImportResult();
            result = base.DetailProcess(bill, detail, db, RowID, inConfigInfo);
            if (result.returnid == -2)
            {
                return result;
            }
            string errmsg = null;

            #region --- 表头 ---

            #region --- 属性一 ---
            // Properties are checked only when enabled and both values are filled. Otherwise
            // Ppt1ID and Ppt2ID keep whatever the detail already holds.
            if (inConfigInfo.PropertyM && (!string.IsNullOrEmpty(detail.Ppt1Value)) && (!string.IsNullOrEmpty(detail.Ppt2Value)))
            {
                errmsg = base.check.GoodsPptCheck(detail.GoodsID, detail.Ppt1Value, detail.Ppt2Value, out detail.Ppt1ID, out detail.Ppt2ID, inConfigInfo);
                if (errmsg != null)
                {
                    return new ImportResult { rowid = RowID, returnid = -2, errmsg = errmsg };
                }
            }
            #endregion

            #region --- 商品计量单位 [required] ---
            // An empty unit name selects UnitID 1 without a lookup. Convfactor then keeps the
            // detail's existing value, which the BSQty calculation below uses.
            if (detail.UnitName == "")
            {
                detail.UnitID = 1;
            }
            else
            {
                errmsg = base.check.UnitCheck(detail.UnitName, detail.GoodsID, out detail.UnitID, out detail.Convfactor);
                if (errmsg != null)
                {
                    return new ImportResult { rowid = RowID, returnid = -2, errmsg = errmsg };
                }
            }
            #endregion

            errmsg = base.check.ProductEndDateCheck(detail.GoodsID, detail.ProductDate,detail.EndDate);
            if (errmsg != null)
            {
                    return new ImportResult { rowid = RowID, returnid = -2, errmsg = errmsg };
            }

            #region --- 入库仓库 ---
            // A row's own warehouse counts only when multi-warehouse use is on. Otherwise the
            // header warehouse saved by BillProcess is used.
            if (!string.IsNullOrEmpty(detail.DetailWhsNO) && inConfigInfo.UseMultiWhs)
            {
                errmsg = base.check.KTypeCheck(detail.DetailWhsNO, out detail.WhsID, InOutType.In, inConfigInfo);
                if (errmsg != null)
                {
                    return new ImportResult { rowid = RowID, returnid = -2, errmsg = errmsg };
                }
            }
            else
            {
                detail.WhsID = dWhsID;
            }
            #endregion

            #region ---货位---
            // Runs after the warehouse is resolved, because the position must belong to
            // detail.WhsID.
            errmsg = base.check.WhsPtCheck(detail.WhsPtNO, detail.WhsID, out detail.WhsPtID, inConfigInfo, 0);
            if (errmsg != null)
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = errmsg };
            }
            #endregion

            #region --- 赠品标记 ---
            // An empty gift flag means not a gift. A gift row must have a price of 0.
            if (detail.GiftStr == "是" || detail.GiftStr == "否")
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
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = "是否为赠品只能填入是或否！" };
            }
            if (detail.Gift && detail.Price != 0)
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = "单价不为0时不允许为赠品！" };
            }
            #endregion

            #region --- 折扣 [point: UseBuyDiscount=true] ---

            // Discount is a multiplier on the price (0.9 means 90%). With purchase discounts off,
            // any value below 1 is rejected. The range check then allows 0 through 10 inclusive.
            if ((!inConfigInfo.UseBuyDiscount) && detail.Discount < 1)
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = "未启用采购折扣不允许录入扣率！" };
            }
            if (detail.Discount > 10 || detail.Discount < 0)
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = "折扣范围只可允许数据大于0小于10之间！" };
            }
            #endregion
            

            #endregion


            #region --- 表体 ---
            // Digit counts come from the session settings, and Math.Round here uses its default
            // half-to-even rounding. Example with PriceDit and TotalDit set to 2: Price 10,
            // Discount 0.9, TaxRate 13 and Qty 5 give DiscPrice 9.00, TaxPrice 10.17, Total 50.00,
            // DiscTotal 45.00, TaxTotal 50.85 and Tax 5.85. InPrice and InTotal repeat DiscPrice
            // and DiscTotal.
            NewD9Settings ditNewD9Settings = D9DitSettingsSession.GetDitSessionValue();

            #region --- 条码---

            // The barcode is always the one on the unit-1 price row, whatever unit this row uses.
            base.check.GetGoodsBarCode(detail.GoodsID,out detail.BarCode);
            #endregion

            //折扣后价格
            detail.DiscPrice = Math.Round(detail.Price * detail.Discount, ditNewD9Settings.PriceDit);
            //含税价格
            detail.TaxPrice = Math.Round(detail.DiscPrice * (1 + detail.TaxRate / 100), ditNewD9Settings.PriceDit);
            //基础数量
            detail.BSQty = Math.Round(detail.Qty * detail.Convfactor, ditNewD9Settings.QtyDit);
            //金额
            detail.Total = Math.Round(detail.Price * detail.Qty, ditNewD9Settings.TotalDit);
            //折扣额
            detail.DiscTotal = Math.Round(detail.DiscPrice * detail.Qty, ditNewD9Settings.TotalDit);
            //价税合计
            detail.TaxTotal = Math.Round(detail.TaxPrice * detail.Qty, ditNewD9Settings.TotalDit);
            //入库成本单价
            detail.InPrice = Math.Round(detail.Price * detail.Discount,ditNewD9Settings.PriceDit);
            //入库成本金额
            detail.InTotal =Math.Round(detail.DiscPrice * detail.Qty,ditNewD9Settings.TotalDit);


            detail.PriceID = 32;
            //税额
            detail.Tax = Math.Round(detail.TaxTotal, ditNewD9Settings.TotalDit) - Math.Round(detail.DiscTotal, ditNewD9Settings.TotalDit);
            // Each row is added to the running totals, which are copied onto the bill after every
            // row, so once the last row passes the bill holds the whole bill's figures. For
            // example, rows with TaxTotal 50.85 and 20.00 leave bill.Total at 70.85.
            BillQty = Math.Round(BillQty + detail.Qty, ditNewD9Settings.QtyDit);
            BTDTotal = Math.Round(BTDTotal, ditNewD9Settings.TotalDit) + Math.Round(detail.Total, ditNewD9Settings.TotalDit);
            Total = Math.Round(Total, ditNewD9Settings.TotalDit) + Math.Round(detail.TaxTotal, ditNewD9Settings.TotalDit);
            bill.BillQty = Math.Round(BillQty, ditNewD9Settings.QtyDit);
            bill.BTDTotal = Math.Round(BTDTotal, ditNewD9Settings.TotalDit);
            bill.Total = Math.Round(Total, ditNewD9Settings.TotalDit);

            #endregion

            

            // The creator is set from the import user on each passing row.
            bill.CreatorID = Convert.ToInt32(inConfigInfo.UserID);
            return new ImportResult { rowid = RowID, returnid = 0, errmsg = "验证通过！" };
        }
    }
}
