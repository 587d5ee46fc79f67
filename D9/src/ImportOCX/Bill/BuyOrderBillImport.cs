/*
 * Validates an imported purchase-side order bill header and then its detail rows. BillProcess adds
 * a delivery-date check to the shared header checks, resolves the partner and warehouse codes, and
 * zeroes the per-thread totals. DetailProcess checks each row, resolves its unit and warehouse,
 * prices it and accumulates quantities and amounts onto the bill. The static fields carry the
 * header warehouse and running totals to the rows, so the header must be processed first and its
 * rows after it on the same thread. Unlike the two return imports here, rows get no
 * storage-location check and no production or expiry date check.
 */
using Galbenia.Web.Script;
using D9.Common;
using D9.Model.Bill;
using StructureMap;
using System;

namespace D9.ImportOCX.Bill
{
    /// <summary>
    /// 采购订单Excel导入
    /// </summary>
    [Pluggable("BuyOrderBill")]
   public class BuyOrderBillImport : ImportBillParent<BuyOrderBillModel, BuyOrderBillDetail>
    {
        /// <summary>
        /// Each thread keeps its own copy of these fields. A ThreadStatic initialiser applies only
        /// on the thread that runs the static initialiser, so BillProcess sets all four explicitly.
        /// </summary>
        [ThreadStatic]
        public static int dWhsID;
        [ThreadStatic]
        public static decimal BillQty = 0;//总数量
        [ThreadStatic]
        public static decimal BTDTotal = 0;//总金额
        [ThreadStatic]
        public static decimal Total = 0;//总价税合计

        public override ImportResult BillProcess(BuyOrderBillModel bill, DbHelper db, int RowID, ConfigInfo inConfigInfo) 
        {
            ImportResult importResult = new ImportResult();
            importResult = base.BillProcess(bill, db, RowID, inConfigInfo);
            if (importResult.returnid == -2)
            {
                return importResult;
            }
            string errmsg = null;

            // This rejects the delivery date only when its text form is empty. The next check
            // accepts a delivery date equal to the bill date and rejects any earlier one; for
            // example, BillDate on the 10th with DlvDate on the 9th fails.
            if (string.IsNullOrEmpty(bill.DlvDate.ToString()))
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = "交货日期不能为空！" };
            }
            if (bill.DlvDate < bill.BillDate)
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = "交货日期必须>=业务日期！" };
            }
            if (string.IsNullOrEmpty(bill.BTypeCode))
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = "往来单位编码不能为空！" };
            }
            // The partner and warehouse lookups fill the bill's IDs through out arguments and
            // return a non-null message on failure, which is passed back with RowID.
            errmsg = check.BTypeCheck(bill.BTypeCode, out bill.BTypeID, out bill.BTypeName);//检查往来单位
            if (errmsg != null)
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = errmsg };
            }
            if (string.IsNullOrEmpty(bill.WhsNO))
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = "仓库编码不能为空！" };
            }
            errmsg = check.KTypeCheck(bill.WhsNO, out bill.WhsID, InOutType.In, inConfigInfo);//检查往库存对象
            if (errmsg != null)
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = errmsg };
            }

            // Reached only when every header check has passed; zeroing the totals here starts each
            // new bill's accumulation from 0.
            dWhsID = bill.WhsID;
            BillQty = 0;//总数量
            BTDTotal = 0;//总金额
            Total = 0;//总价税合计

            return new ImportResult { rowid = RowID, returnid = 0, errmsg = "表头验证通过！" };
        }

        /// <summary>
        /// Must follow BillProcess on the same thread, since rows without their own warehouse take
        /// dWhsID and amounts are added to the shared totals. Any failed check returns -2 before
        /// anything is accumulated.
        /// </summary>
        public override ImportResult DetailProcess(BuyOrderBillModel bill, BuyOrderBillDetail detail, DbHelper db, int RowID, ConfigInfo inConfigInfo)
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
                if (!string.IsNullOrEmpty(detail.Ppt1Value)|| !string.IsNullOrEmpty(detail.Ppt2Value))
                {
                    errmsg = check.GoodsPptCheck(detail.GoodsID, detail.Ppt1Value, detail.Ppt2Value, out detail.Ppt1ID, out detail.Ppt2ID, inConfigInfo);
                    if (errmsg != null)
                    {
                        return new ImportResult { rowid = RowID, returnid = -2, errmsg = errmsg };
                    }
                }
            }

            // Only an exactly empty unit name defaults UnitID to 1, leaving Convfactor unchanged
            // for the BSQty calculation below. Null or any other text is resolved by UnitCheck.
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
                // The row's warehouse code is looked up only with multi-warehouse enabled and a
                // non-empty code. Otherwise the header warehouse applies, even if the row names
                // one.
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
            // Only "是" and "否" are accepted. A null or empty GiftStr reaches the second branch,
            // where the comparison is false, so a blank cell means not a gift.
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
            if (detail.Gift == true && detail.Price != 0)
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = "单价不为0时不允许为赠品！" };
            }

            // Discount multiplies the price, so a value below 1 is a reduction and needs
            // UseBuyDiscount. Values from 1 up to 10 pass regardless.
            if (!inConfigInfo.UseBuyDiscount && detail.Discount < 1)
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = "未启用采购折扣不允许录入扣率！" };
            }
            if (detail.Discount > 10 || detail.Discount < 0)
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = "折扣范围只可允许数据大于0小于10之间！" };
            }

            var dec = D9DitSettingsSession.GetDitSessionValue();
            check.GetGoodsBarCode(detail.GoodsID, out detail.BarCode);//获取商品条码
            // With two places: Price 8, Discount 1, TaxRate 13.0 and Qty 3 give DiscPrice 8,
            // TaxPrice 9.04, Total 24, DiscTotal 24, TaxTotal 27.12 and Tax 3.12.
            detail.DiscPrice = System.Math.Round((decimal)detail.Price * detail.Discount, dec.PriceDit);//折扣单价
            detail.TaxPrice = System.Math.Round(detail.DiscPrice * (1 + detail.TaxRate / 100), dec.PriceDit);//含税单价
            // For example, Qty 3 with Convfactor 6 gives BSQty 18.
            detail.BSQty = System.Math.Round(detail.Qty * detail.Convfactor, dec.QtyDit); //基本数量按选购数量和换算因子得到
            detail.Total = System.Math.Round((decimal)detail.Price * detail.Qty, dec.TotalDit);
            detail.DiscTotal = System.Math.Round(detail.DiscPrice * detail.Qty, dec.TotalDit);
            detail.TaxTotal = System.Math.Round(detail.TaxPrice * detail.Qty, dec.TotalDit);
            detail.PriceID = 32;
            detail.Tax = System.Math.Round(detail.TaxTotal, dec.TotalDit) - System.Math.Round(detail.DiscTotal, dec.TotalDit); ;
             //计算总价
            BillQty = System.Math.Round(BillQty + detail.Qty, dec.QtyDit);//总数量
            BTDTotal = System.Math.Round(BTDTotal, dec.TotalDit) + System.Math.Round(detail.Total, dec.TotalDit);//总金额
            Total = System.Math.Round(Total, dec.TotalDit) + System.Math.Round(detail.TaxTotal, dec.TotalDit);//总价税合计

            // Rewritten after each accepted row, so these hold the full sums only once the last
            // row is done. BTDTotal sums undiscounted amounts, while Total sums tax-inclusive
            // ones.
            bill.BillQty = System.Math.Round(BillQty, dec.QtyDit);
            bill.BTDTotal = System.Math.Round(BTDTotal, dec.TotalDit);
            bill.Total = System.Math.Round(Total, dec.TotalDit);
            bill.CreatorID = System.Convert.ToInt32(inConfigInfo.UserID);

            return new ImportResult { rowid = RowID, returnid = 0, errmsg = "验证通过！" };
        }
    }
}
