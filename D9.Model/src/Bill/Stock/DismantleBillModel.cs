/*
 * Is a header with two sets of rows. DismantleOutDetail is the detail type given to BillModel<T>,
 * and DetailsTwo holds DismantleInDetail rows and is created empty. The header keeps separate In
 * and Out quantities and totals.
 */
using System.Collections.Generic;

namespace D9.Model.Bill.Stock
{
        /// <summary>
        /// 描述：部件拆分单主表
        /// 创建时间：2014-01-07
        /// </summary>
    public class DismantleBillModel : BillModel<DismantleOutDetail>
    {
        public int InWhsID = default(int);

        public string InWhsName = string.Empty;

        public int OutWhsID = default(int);

        public decimal InBillQty = default(decimal);

        public decimal InTotal = default(decimal);

        public decimal OutBillQty = default(decimal);

        public decimal OutTotal = default(decimal);

        public int AssemblyType = default(int);

        public bool AssemblyCalcCost = false;

        public List<DismantleInDetail> DetailsTwo = new List<DismantleInDetail>();
    }
}
