/*
 * Validates an imported purchase-side bill header and then its detail rows. BillProcess runs the
 * shared header checks, then requires the invoice flag and resolves the partner and warehouse
 * codes to IDs. It also zeroes the per-thread running totals. DetailProcess checks each row; fills
 * in unit, warehouse and storage-location IDs; prices the row; adds it to those totals; and copies
 * the totals onto the bill. The header must be processed before its rows on the same thread,
 * because rows read the header warehouse from dWhsID and add to totals that only BillProcess
 * resets. Failure is reported as returnid -2 with a message; success is 0.
 */
using System;
using Galbenia.Web.Script;
using D9.Common;
using D9.Model.Bill;
using StructureMap;


namespace D9.ImportOCX.Bill
{
    [Pluggable("BuyBackBill")]
    public class BuyBackBillImport : ImportBillParent<BuyBackBillModel, BuyBackBillDetail>
    {
        /// <summary>
        /// These statics carry state from the header to its detail rows and are kept per thread,
        /// so each import thread works on one bill at a time.
        /// </summary>
        [ThreadStatic]
        public static int dWhsID;
        [ThreadStatic]
        public static decimal BillQty = 0;//总数量
        [ThreadStatic]
        public static decimal BTDTotal = 0;//总金额
        [ThreadStatic]
        public static decimal Total = 0;//总价税合计

        /// <summary>
        /// Runs the shared header checks first and returns their -2 unchanged. It then checks the
        /// invoice flag, the partner code and the warehouse code in turn, and each returns at its
        /// first failure with RowID attached.
        /// </summary>
        public override ImportResult BillProcess(BuyBackBillModel bill, DbHelper db, int RowID, ConfigInfo inConfigInfo)
        {
            ImportResult importResult = new ImportResult();
            importResult = base.BillProcess(bill, db, RowID, inConfigInfo);
            if (importResult.returnid == -2)
            {
                return importResult;
            }
            string errmsg = null;
            // IsInvoiceStr must be exactly "是" (IsInvoice 1) or "否" (IsInvoice 0). Null or empty
            // gets its own message, and any other text, including added spaces, fails the header.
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
            // BTypeCheck returns null on success and writes BTypeID and BTypeName straight into
            // the bill through out arguments; any non-null string is passed back as the error.
            errmsg = check.BTypeCheck(bill.BTypeCode, out bill.BTypeID, out bill.BTypeName);//检查往来单位
            if (errmsg != null)
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = errmsg };
            }

            if (string.IsNullOrEmpty(bill.WhsNO))
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = "仓库编码不能为空！" };
            }
            // Resolves the header warehouse code to bill.WhsID for the In direction; detail rows
            // without their own warehouse fall back to this ID through dWhsID.
            errmsg = check.KTypeCheck(bill.WhsNO, out bill.WhsID, InOutType.In, inConfigInfo);//检查往库存对象
            if (errmsg != null)
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = errmsg };
            }

            // Reached only when every header check has passed. Zeroing here starts each accepted
            // bill at 0, since DetailProcess only ever adds to these totals.
            dWhsID = bill.WhsID;
            BillQty = 0;
            BTDTotal = 0;
            Total = 0;

            return new ImportResult { rowid = RowID, returnid = 0, errmsg = "表头验证通过！" };
        }
        /// <summary>
        /// Expects BillProcess to have run for this bill on the same thread. Checks go in a fixed
        /// order and return at the first error, so nothing is added to the totals for a rejected
        /// row. The warehouse must be settled before WhsPtCheck, which takes detail.WhsID.
        /// </summary>
        public override ImportResult DetailProcess(BuyBackBillModel bill, BuyBackBillDetail detail, DbHelper db, int RowID, ConfigInfo inConfigInfo)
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
                // Property values are checked only when property management is on and at least one
                // of the two values is filled; GoodsPptCheck then fills Ppt1ID and Ppt2ID.
                if (!string.IsNullOrEmpty(detail.Ppt1Value)|| !string.IsNullOrEmpty(detail.Ppt2Value))
                {
                    errmsg = check.GoodsPptCheck(detail.GoodsID, detail.Ppt1Value, detail.Ppt2Value, out detail.Ppt1ID, out detail.Ppt2ID, inConfigInfo);
                    if (errmsg != null)
                    {
                        return new ImportResult { rowid = RowID, returnid = -2, errmsg = errmsg };
                    }
                }
            }

            // Only an exactly empty UnitName takes the default UnitID 1 and leaves Convfactor as
            // it was. A null name goes to UnitCheck, which sets both UnitID and Convfactor.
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

            errmsg = check.ProductEndDateCheck(detail.GoodsID, detail.ProductDate, detail.EndDate);
            if (errmsg != null)
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = errmsg };
            }
            //仓库拼写是否正确
            if (!string.IsNullOrEmpty(detail.DetailWhsNO) && inConfigInfo.UseMultiWhs)
            {
                // The row's own warehouse code is used only when multi-warehouse is enabled and
                // the code is non-empty. Otherwise the else branch gives the row the header
                // warehouse from dWhsID, even if the row names a warehouse.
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

            // The storage-location code is checked against the warehouse ID chosen just above,
            // which is why this comes after the warehouse step; it yields WhsPtID.
            errmsg = check.WhsPtCheck(detail.WhsPtNO, detail.WhsID, out detail.WhsPtID, inConfigInfo);
            if (errmsg != null)
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = errmsg };
            }

            // GiftStr accepts "是" (gift) or "否" (not a gift). Null or empty falls to the second
            // branch, where the comparison is always false, so a blank cell means not a gift. Any
            // other text is rejected.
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
                detail.Gift = detail.GiftStr == "是" ? true : false;
            }
            else
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = "是否为赠品只能填入是或否！" };
            }
            // A gift row must carry a price of 0; for example, GiftStr "是" with Price 5 fails
            // here.
            if (detail.Gift == true && detail.Price != 0)
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = "单价不为0时不允许为赠品！" };
            }

            // Discount multiplies the price rather than giving a percentage off. A value below 1
            // lowers the price, so it is refused unless purchase discounts are enabled; 1 or more
            // passes this check. The next check bounds it to 0 through 10 inclusive.
            if (!inConfigInfo.UseBuyDiscount && detail.Discount < 1)
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = "未启用采购折扣不允许录入扣率！" };
            }
            if (detail.Discount > 10 || detail.Discount < 0)
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = "折扣范围只可允许数据大于0小于10之间！" };
            }

            // Rounding places for prices (PriceDit), quantities (QtyDit) and amounts (TotalDit)
            // come from the session settings and apply to every figure below.
            var dec = D9DitSettingsSession.GetDitSessionValue();
            check.GetGoodsBarCode(detail.GoodsID, out detail.BarCode);//获取商品条码
            // Worked example with two places: Price 10, Discount 0.9, TaxRate 13.0 and Qty 5 give
            // DiscPrice 9, TaxPrice 10.17, Total 50 (undiscounted), DiscTotal 45, TaxTotal 50.85
            // and Tax 5.85.
            detail.DiscPrice = System.Math.Round((decimal)detail.Price * detail.Discount, dec.PriceDit);
            detail.TaxPrice = System.Math.Round(detail.DiscPrice * (1 + detail.TaxRate / 100), dec.PriceDit);
            // Converts the entered quantity to base units; for example, Qty 5 at Convfactor 12
            // gives BSQty 60.
            detail.BSQty = System.Math.Round(detail.Qty * detail.Convfactor, dec.QtyDit); //基本数量按销售数量和换算因子得到
            detail.Total = System.Math.Round((decimal)detail.Price * detail.Qty, dec.TotalDit);
            detail.DiscTotal = System.Math.Round(detail.DiscPrice * detail.Qty, dec.TotalDit);
            detail.TaxTotal = System.Math.Round(detail.TaxPrice * detail.Qty, dec.TotalDit);
            detail.PriceID = 32;
            detail.IsSelectBatch = true;
            // Tax is the tax-inclusive amount minus the discounted amount, both already rounded,
            // so DiscTotal plus Tax equals TaxTotal exactly.
            detail.Tax = System.Math.Round(detail.TaxTotal, dec.TotalDit) - System.Math.Round(detail.DiscTotal, dec.TotalDit); ;

            // BillQty sums the entered Qty rather than BSQty, BTDTotal sums the undiscounted
            // Total, and Total sums TaxTotal. For example, rows with TaxTotal 50.85 and 20.00
            // leave Total at 70.85.
            BillQty = System.Math.Round(BillQty + detail.Qty, dec.QtyDit);
            BTDTotal = System.Math.Round(BTDTotal, dec.TotalDit) + System.Math.Round(detail.Total, dec.TotalDit);
            Total = System.Math.Round(Total, dec.TotalDit) + System.Math.Round(detail.TaxTotal, dec.TotalDit);

            // The bill's totals are overwritten after every accepted row, so they hold the full
            // sums only once the bill's last row has been processed.
            bill.BillQty = System.Math.Round(BillQty, dec.QtyDit);
            bill.BTDTotal = System.Math.Round(BTDTotal, dec.TotalDit);
            bill.Total = System.Math.Round(Total, dec.TotalDit);
            bill.CreatorID = System.Convert.ToInt32(inConfigInfo.UserID);

            return new ImportResult { rowid = RowID, returnid = 0, errmsg = "验证通过！" };
        }
    }
}
