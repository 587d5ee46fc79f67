/*
 * Six stock bill pages, one menu number each, numbered consecutively from 2001 in declaration
 * order.
 */
namespace D9.Bill.Stock
{
    /// <summary>
    /// 库存单据页面的菜单号。代码没有给出这几个单据的菜单号：取库存菜单组（20xx）中没有页面用的
    /// 2001–2006（库存的其他页面用 2007–2031）
    /// </summary>
    public enum MenuId
    {
        AllotBill = 2001,
        AdjustPriceBill = 2002,
        OtherInBill = 2003,
        OtherOutBill = 2004,
        DamageBill = 2005,
        GainBill = 2006
    }
}
