/*
 * Is the row type for AllotApplyBillModel and records both an InWhsID and an OutWhsID, each with
 * its own WhsPt id and name. Ids start at zero and names start empty.
 */
namespace D9.Model.Bill.Stock
{
    /// <summary>
    /// 描述：调拨申请单明细
    /// 创建时间：2014-01-23
    /// </summary>
    public class AllotApplyBillDetail : GoodsBillDetail
    {
        public int Ppt1ID = default(int);

        public int Ppt2ID = default(int);

        public int InWhsID = default(int);

        public int InWhsPtID = default(int);

        public int OutWhsID = default(int);

        public int OutWhsPtID = default(int);

        public string InWhsPtName = string.Empty;

        public string OutWhsPtName = string.Empty;

    }
}
