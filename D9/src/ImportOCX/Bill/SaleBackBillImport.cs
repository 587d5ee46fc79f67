/*
 * Validates an imported sales-side bill header and then its detail rows. BillProcess requires the
 * invoice flag, resolves the partner and warehouse codes, and zeroes the per-thread totals.
 * DetailProcess checks each row; resolves its properties, unit, warehouse and storage location;
 * prices it; and accumulates the totals onto the bill. The header must be handled before its rows
 * on the same thread, since rows read the header warehouse and add to totals that only BillProcess
 * resets. Failures return returnid -2 with a message and RowID; success returns 0.
 */
using System;
using Galbenia.Web.Script;
using D9.ApiUtils.Utils;
using D9.Common;
using D9.Model.Bill.Sale;
using StructureMap;

namespace D9.ImportOCX.Bill
{
    /// <summary>
    /// Validates a sales return bill from Excel; these statics link the header's warehouse and
    /// totals to its detail rows and are kept per thread, shared by the instances on it.
    /// </summary>
    [Pluggable("SaleBackBill")]
    public class SaleBackBillImport : ImportBillParent<SaleBackBillModel, SaleBackBillDetail>
    {
        [ThreadStatic]
        public static int dWhsID;
        [ThreadStatic]
        public static decimal BillQty = 0;//总数量
        [ThreadStatic]
        public static decimal BTDTotal = 0;//总金额
        [ThreadStatic]
        public static decimal Total = 0;//总价税合计

        /// <summary>
        /// The base header checks run first, and a -2 from them is returned unchanged. Each later
        /// check returns at its first failure, leaving the statics untouched.
        /// </summary>
        public override ImportResult BillProcess(SaleBackBillModel bill, DbHelper db, int RowID, ConfigInfo inConfigInfo)
        {
            ImportResult importResult = new ImportResult();
            importResult = base.BillProcess(bill, db, RowID, inConfigInfo);
            if (importResult.returnid == -2)
            {
                return importResult;
            }
            string errmsg = null;
            // "是" sets IsInvoice to 1 and "否" sets it to 0. An empty value is reported separately
            // from other text, and any extra spacing or other wording fails.
            if (string.IsNullOrEmpty(bill.IsInvoiceStr))
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = "是否开票不能为空！" };
            }
            else
            {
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

            if (string.IsNullOrEmpty(bill.BTypeCode))
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = "往来单位编码不能为空！" };
            }
            errmsg = check.BTypeCheck(bill.BTypeCode, out bill.BTypeID, out bill.BTypeName);//检查往来单位
            if (errmsg != null)
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = errmsg };
            }

            if (string.IsNullOrEmpty(bill.WhsNO))
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = "仓库编码不能为空！" };
            }
            // The header warehouse is resolved for the In direction, like the row-level lookup
            // below, and becomes the fallback for rows without their own warehouse.
            errmsg = check.KTypeCheck(bill.WhsNO, out bill.WhsID, InOutType.In, inConfigInfo);//检查往库存对象
            if (errmsg != null)
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = errmsg };
            }

            // Only a fully valid header reaches this reset, which gives the following rows a clean
            // 0 to add to.
            dWhsID = bill.WhsID;
            BillQty = 0;//总数量
            BTDTotal = 0;//总金额
            Total = 0;//总价税合计

            return new ImportResult { rowid = RowID, returnid = 0, errmsg = "表头验证通过！" };
        }

        /// <summary>
        /// Relies on BillProcess having set dWhsID and zeroed the totals on this thread. The
        /// warehouse must be settled before WhsPtCheck, which takes detail.WhsID.
        /// </summary>
        public override ImportResult DetailProcess(SaleBackBillModel bill, SaleBackBillDetail detail, DbHelper db, int RowID, ConfigInfo inConfigInfo)
        {
            ImportResult importResult = new ImportResult();
            importResult = base.DetailProcess(bill, detail, db, RowID, inConfigInfo);
            if (importResult.returnid == -2)
            {
                return importResult;
            }


            string errmsg = null;
            /*属性列检查*/
            if (inConfigInfo.PropertyM)//如果使用属性管理
            {
                // GoodsPptCheck runs only with property management on and at least one property
                // value filled; it fills Ppt1ID and Ppt2ID.
                if (!string.IsNullOrEmpty(detail.Ppt1Value)|| !string.IsNullOrEmpty(detail.Ppt2Value))
                {
                    errmsg = check.GoodsPptCheck(detail.GoodsID, detail.Ppt1Value, detail.Ppt2Value, out detail.Ppt1ID, out detail.Ppt2ID, inConfigInfo);
                    if (errmsg != null)
                    {
                        return new ImportResult { rowid = RowID, returnid = -2, errmsg = errmsg };
                    }
                }
            }

            // An exactly empty unit name defaults UnitID to 1 without touching Convfactor, which
            // then feeds BSQty below. A null name goes to UnitCheck like any other name.
            if (detail.UnitName == "")
            {
                detail.UnitID = 1;
            }
            else
            {
                errmsg = check.UnitCheck(detail.UnitName, detail.GoodsID, out detail.UnitID, out detail.Convfactor);//单位检查
                if (errmsg != null)
                {
                    return new ImportResult { rowid = RowID, returnid = -2, errmsg = errmsg };
                }
            }
            //仓库拼写是否正确
            if (!string.IsNullOrEmpty(detail.DetailWhsNO) && inConfigInfo.UseMultiWhs)
            {
                // The row's own warehouse is looked up only with UseMultiWhs on and a non-empty
                // row code; otherwise the header warehouse is used.
                errmsg = check.KTypeCheck(detail.DetailWhsNO, out detail.WhsID, InOutType.In, inConfigInfo);//检查往库存对象
                if (errmsg != null)
                {
                    return new ImportResult { rowid = RowID, returnid = -2, errmsg = errmsg };
                }
            }
            else
            {
                detail.WhsID = dWhsID;
            }

            // The storage-location code is checked against whichever warehouse was chosen above,
            // and yields WhsPtID.
            errmsg = check.WhsPtCheck(detail.WhsPtNO, detail.WhsID, out detail.WhsPtID, inConfigInfo);
            if (errmsg != null)
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = errmsg };
            }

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
                // This branch handles a null or empty GiftStr, where the comparison is false, so a
                // blank cell means not a gift.
                detail.Gift = detail.GiftStr == "是" ? true : false;
            }

            else
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = "是否为赠品只能填入是或否！" };
            }
            // Gift rows must be priced at 0; for example, a gift with Price 3 is rejected.
            if (detail.Gift == true && detail.Price != 0)
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = "单价不为0时不允许为赠品！" };
            }
            // Discount multiplies the price, so a value under 1 is a reduction and is refused
            // unless sales discounts are enabled. The next check bounds it to 0 through 10.
            if (!inConfigInfo.UseSaleDiscount && detail.Discount < 1)
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = "未启用销售折扣不允许录入扣率！" };
            }
            if (detail.Discount > 10 || detail.Discount < 0)
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = "折扣范围只可允许数据大于0小于10之间！" };
            }
            // The barcode lookup is logged before and after; the second log writes whatever
            // GetGoodsBarCode set.
            ApiLogs.Debug("获取商品条码");
            check.GetGoodsBarCode(detail.GoodsID, out detail.BarCode);//获取商品条码
            ApiLogs.Debug(detail.BarCode);
            #region "计算金额"
            var dec = D9DitSettingsSession.GetDitSessionValue();
            // With two places: Price 20, Discount 0.85, TaxRate 6.0 and Qty 2 give DiscPrice 17,
            // TaxPrice 18.02, Total 40, DiscTotal 34, TaxTotal 36.04 and Tax 2.04.
            detail.DiscPrice = System.Math.Round((decimal)detail.Price * detail.Discount, dec.PriceDit);//折扣单价
            detail.TaxPrice = System.Math.Round(detail.DiscPrice * (1 + detail.TaxRate / 100), dec.PriceDit);//含税单价
            detail.BSQty = System.Math.Round(detail.Qty * detail.Convfactor, dec.QtyDit); //基本数量按销售数量和换算因子得到
            detail.Total = System.Math.Round((decimal)detail.Price * detail.Qty, dec.TotalDit);
            detail.DiscTotal = System.Math.Round(detail.DiscPrice * detail.Qty, dec.TotalDit);
            detail.TaxTotal = System.Math.Round(detail.TaxPrice * detail.Qty, dec.TotalDit);
            detail.PriceID = 32;
            detail.IsSelectBatch = false;
            // Both operands are already rounded to TotalDit, so rounding their difference gives
            // the same Tax as rounding each first, and DiscTotal plus Tax equals TaxTotal.
            detail.Tax = System.Math.Round(detail.TaxTotal - detail.DiscTotal, dec.TotalDit);
            #endregion

            //计算表头的总价
            BillQty = System.Math.Round(BillQty + detail.Qty, dec.QtyDit);
            // BillQty sums the entered Qty rather than BSQty. BTDTotal sums the undiscounted Total
            // and Total sums TaxTotal; for example, rows with Total 40 and 15 give BTDTotal 55.
            BTDTotal = System.Math.Round(BTDTotal, dec.TotalDit) + System.Math.Round(detail.Total, dec.TotalDit); ;
            Total = System.Math.Round(Total, dec.TotalDit) + System.Math.Round(detail.TaxTotal, dec.TotalDit);

            // Copied onto the bill after every accepted row, so the bill holds complete totals
            // once its last row is processed.
            bill.BillQty = System.Math.Round(BillQty, dec.QtyDit);
            bill.BTDTotal = System.Math.Round(BTDTotal, dec.TotalDit);
            bill.Total = System.Math.Round(Total, dec.TotalDit);
            bill.CreatorID = System.Convert.ToInt32(inConfigInfo.UserID);

            return new ImportResult { rowid = RowID, returnid = 0, errmsg = "验证通过！" };
        }
    }
}
