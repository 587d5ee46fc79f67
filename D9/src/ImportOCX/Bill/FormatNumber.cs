/*
 * Rounds a price, quantity, discount or amount in place to the number of decimals in the session's
 * digit settings, which are read again on each call, with midpoints rounded away from zero.
 */
using System;
using D9.Common;

namespace D9.ImportOCX.Bill
{
    public class FormatNumber
    {
        /// <summary>
        /// 价格保留小数
        /// </summary>
        /// <param name="Price"></param>
        public static void PriceFormart(ref decimal Price)
        {
            // For example, PriceDit 2 turns 2.345 into 2.35, where default half-to-even rounding
            // would give 2.34.
            Price = Math.Round(Price, D9DitSettingsSession.GetDitSessionValue().PriceDit, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// 数量保留小数
        /// </summary>
        /// <param name="Qty"></param>
        public static void QtyFormart(ref decimal Qty)
        {
            Qty = Math.Round(Qty, D9DitSettingsSession.GetDitSessionValue().QtyDit, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// 折扣保留小数
        /// </summary>
        /// <param name="DisCount"></param>
        public static void DiscFormart(ref decimal DisCount)
        {
            DisCount = Math.Round(DisCount, D9DitSettingsSession.GetDitSessionValue().DiscountDit, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// 金额保留小数
        /// </summary>
        /// <param name="Total"></param>
        public static void TotalFormart(ref decimal Total)
        {
            Total = Math.Round(Total, D9DitSettingsSession.GetDitSessionValue().TotalDit, MidpointRounding.AwayFromZero);
        }
    }
}
