/// <summary>
/// 销售单导入类
/// </summary>
using System;
using StructureMap;
using D9.Model.Bill;
using Galbenia.Web.Script;
using D9.Model;
using D9.ApiUtils.Utils;
using D9.Common;

namespace D9.ImportOCX.Bill
{
    /// <summary>
    /// 销售单处理类
    /// </summary>
    [Pluggable("SaleBill")]
    public class SaleBillImport : ImportBillParent<SaleBillModel, SaleBillDetail>
    {
        /// <summary>
        /// Static per thread, so one set of values is shared by every instance on a thread.
        /// BillProcess resets it and each DetailProcess call adds to it, so a bill's header must be
        /// processed before its rows.
        /// </summary>
        [ThreadStatic]
        public static int dWhsID;
        /// <summary>
        /// Running sum of the detail quantities for the bill being imported, reset by BillProcess.
        /// </summary>
        [ThreadStatic]
        public static Decimal BillQty = 0;
        /// <summary>
        /// Running sum of the rows' pre-discount amounts.
        /// </summary>
        [ThreadStatic]
        public static Decimal BTDTotal = 0;
        /// <summary>
        /// Running sum of the rows' tax-inclusive amounts.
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
        public override ImportResult BillProcess(SaleBillModel bill, Galbenia.Web.Script.DbHelper db, int RowID, ConfigInfo inConfigInfo)
        {
            ImportResult result = new ImportResult();
            result = base.BillProcess(bill, db, RowID, inConfigInfo);
            // A base-class failure (returnid -2) is returned as it is. Otherwise the sale-specific
            // header checks follow.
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
                // The invoice flag accepts only 是 (stored as 1) or 否 (stored as 0). Any other text
                // fails the header.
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
            // Checked for null or empty here, because BTypeCheck itself rejects only the exact
            // empty string.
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

            #region --- 出货仓库 ---
            if (string.IsNullOrEmpty(bill.WhsNO))
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = "仓库编码不能为空！" };
            }

            // The field text of InOutType.In is what prefixes KTypeCheck's warehouse messages.
            errmsg = base.check.KTypeCheck(bill.WhsNO, out bill.WhsID, InOutType.In, inConfigInfo);
            if (errmsg != null)
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = errmsg };
            }
            #endregion

            // Saved and reset only after all header checks pass. DetailProcess reads dWhsID as the
            // fallback warehouse and adds each row to the totals.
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
        public override ImportResult DetailProcess(SaleBillModel bill, SaleBillDetail detail, Galbenia.Web.Script.DbHelper db, int RowID, ConfigInfo inConfigInfo)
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
            // Property IDs are resolved only when properties are enabled and both values are
            // filled.
            if (inConfigInfo.PropertyM&& (!string.IsNullOrEmpty(detail.Ppt1Value)) && (!string.IsNullOrEmpty(detail.Ppt2Value)))
            {
                errmsg = base.check.GoodsPptCheck(detail.GoodsID, detail.Ppt1Value, detail.Ppt2Value, out detail.Ppt1ID, out detail.Ppt2ID, inConfigInfo);
                if (errmsg != null)
                {
                    return new ImportResult { rowid = RowID, returnid = -2, errmsg = errmsg };
                }
            }
            #endregion

            #region --- 商品计量单位 [required] ---
            // An empty unit name means UnitID 1 with no lookup. Convfactor then keeps the detail's
            // existing value for the BSQty calculation.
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

            #region --- 出库仓库 ---
            // A row-level warehouse is used only when multi-warehouse use is enabled and the row
            // gives one. Otherwise the row takes the header warehouse.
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
            // Uses the default Type argument. With positions disabled or no number given, the
            // warehouse's default position is taken.
            errmsg = base.check.WhsPtCheck(detail.WhsPtNO, detail.WhsID, out detail.WhsPtID, inConfigInfo);
            if (errmsg != null)
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = errmsg };
            }
            #endregion

            #region --- 赠品标记 ---
            // A blank gift flag counts as 否, and any gift row must have a price of 0.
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

            #region --- 折扣 [point: UseSaleDiscount=true] ---

            // Discount multiplies the price. When sale discounts are off, a value below 1 fails.
            // Otherwise values from 0 to 10 inclusive pass.
            if ((!inConfigInfo.UseSaleDiscount) && detail.Discount < 1)
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = "未启用销售折扣不允许录入扣率！" };
            }
            if (detail.Discount > 10 || detail.Discount < 0)
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = "折扣范围只可允许数据大于0小于10之间！" };
            }
            #endregion

            #region --- 得到商品条码 ---
            // The barcode comes from the unit-1 price row and is empty when there is none. Both
            // the step and the result go to the debug log.
            ApiLogs.Debug("获取商品条码");
            base.check.GetGoodsBarCode(detail.GoodsID, out detail.BarCode);
            ApiLogs.Debug(detail.BarCode);
            #endregion

            
            #endregion

            #region --- 表体 ---
            // Example with PriceDit and TotalDit set to 2: Price 20, Discount 0.8, TaxRate 6 and
            // Qty 3 give DiscPrice 16.00, TaxPrice 16.96, Total 60.00, DiscTotal 48.00, TaxTotal
            // 50.88 and Tax 2.88. Math.Round here rounds midpoints to even.
            NewD9Settings ditNewD9Settings = D9DitSettingsSession.GetDitSessionValue();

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
            //默认折前标注为32
            detail.PriceID = 32;
            //税额
            detail.Tax = Math.Round(detail.TaxTotal - detail.DiscTotal, ditNewD9Settings.TotalDit);
            // Each passing row adds its Qty, Total and TaxTotal to the thread's running totals,
            // which are then copied to the bill, so the bill's figures are complete after its last
            // row.
            BillQty = Math.Round(BillQty + detail.Qty, ditNewD9Settings.QtyDit);
            BTDTotal = Math.Round(BTDTotal, ditNewD9Settings.TotalDit) + Math.Round(detail.Total, ditNewD9Settings.TotalDit);
            Total = Math.Round(Total, ditNewD9Settings.TotalDit) + Math.Round(detail.TaxTotal, ditNewD9Settings.TotalDit);
            bill.BillQty = Math.Round(BillQty, ditNewD9Settings.QtyDit);
            bill.BTDTotal = Math.Round(BTDTotal, ditNewD9Settings.TotalDit);
            bill.Total = Math.Round(Total, ditNewD9Settings.TotalDit);

            #endregion

            

            // The creator ID is taken from the import user's ID on every passing row.
            bill.CreatorID =Convert.ToInt32(inConfigInfo.UserID);

            

            return new ImportResult { rowid = RowID, returnid = 0, errmsg = "验证通过！" };
        }
    }
}
