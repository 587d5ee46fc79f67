/*
 * Stock directions, each with a description attribute (None's is empty). Each Detail value is its
 * plain counterpart plus 3.
 */
using D9.Model;

namespace D9.ImportOCX.Bill
{
    public enum InOutType
    {
        [EnumDescription("")]
        None = 0,
        [EnumDescription("入库")]
        In = 1,
        [EnumDescription("出库")]
        Out = 2,
        [EnumDescription("明细")]
        DetailNone = 3,
        [EnumDescription("明细入库")]
        DetailIn = 4,
        [EnumDescription("明细出库")]
        DetailOut = 5
    }
}
