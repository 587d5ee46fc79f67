using System;

namespace D9.Model.Bill
{
    /// <summary>
    /// 商品状态总表
    /// </summary>
    public class BillState
    {
        /// <summary>
        /// 单据形式
        /// </summary>
        public BillStyle BillStyle { get; set; }
        /// <summary>
        /// 是否处理库存
        /// </summary>
        public bool IsPost { get; set; }
        /// <summary>
        /// 商品库存状态
        /// </summary>
        public object Status { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get;  set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        public long BillNo { get; set; }

        /// <summary>
        /// 研究用来判断包含
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Anything other than a BillState is never equal.
            if (!(obj is BillState))
                return false;
            BillState s = obj as BillState;
            // Bill type plus bill number identify a state. This lets list membership checks find a
            // bill regardless of style, post flag or status.
            if (s.BillType == this.BillType && s.BillNo == this.BillNo)
            {
                return true;
            }

            // When type or number differ, the result falls back to reference equality.
            return base.Equals(obj);
        }
        /// <summary>
        /// Hashing uses bill type and number, matching Equals, so hash-based collections
        /// match separate instances of the same bill.
        /// </summary>
        public override int GetHashCode()
        {
            return BillType.GetHashCode() ^ BillNo.GetHashCode();
        }
    }
}
