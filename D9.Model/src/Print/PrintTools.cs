/*
 * Groups flat print data into bills. Each header becomes a PrintBillDto in the order given, and
 * each detail is attached to the bill whose key matches its own.
 */
using System;
using System.Collections.Generic;
using D9.Model.Print.Print;

namespace D9.Model.Print
{
    /// <summary>
    /// 批量打印数据的组装
    /// </summary>
    public static class PrintTools
    {
        /// <summary>
        /// 把明细按单据键挂到各自的表头下：表头键与明细键相等的明细属于该表头，
        /// 没有对应表头的明细不出现在结果中。
        /// </summary>
        /// <param name="indexes">表头</param>
        /// <param name="details">明细</param>
        /// <param name="indexKey">表头的单据键</param>
        /// <param name="detailKey">明细的单据键</param>
        /// <param name="title">单据名称</param>
        public static PrintResultDto CreateObject<TIndex, TDetail, TKey>(IList<TIndex> indexes, IList<TDetail> details,
            Func<TIndex, TKey> indexKey, Func<TDetail, TKey> detailKey, string title)
        {
            Dictionary<TKey, PrintBillDto> bills = new Dictionary<TKey, PrintBillDto>();
            PrintResultDto result = new PrintResultDto();
            result.Title = title;
            result.Bills = new List<PrintBillDto>();
            foreach (TIndex index in indexes)
            {
                PrintBillDto bill = new PrintBillDto();
                bill.Index = index;
                bill.Details = new List<object>();
                result.Bills.Add(bill);
                // A later header with the same key replaces the earlier one in this lookup, so
                // details go only to the last such bill; the earlier bill stays in the result with
                // no details.
                bills[indexKey(index)] = bill;
            }
            foreach (TDetail detail in details)
            {
                PrintBillDto bill;
                // Within a bill, details keep the order of the details list.
                if (bills.TryGetValue(detailKey(detail), out bill))
                {
                    bill.Details.Add(detail);
                }
            }
            return result;
        }
    }
}
