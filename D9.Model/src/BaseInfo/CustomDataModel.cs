/*
 * Supplies five free-form string slots, all empty by default; BtypeModel and ProductModel inherit
 * them alongside their own fields.
 */
namespace D9.Model.BaseInfo
{
    /// <summary>
    /// 描述：往来单位，商品，业务员自定义字段
    /// 创建时间：2014-4-10
    /// </summary>
    public class CustomDataModel : Interface.Model.IModel
    {
        public string CustVal1 = string.Empty;

        public string CustVal2 = string.Empty;

        public string CustVal3 = string.Empty;

        public string CustVal4 = string.Empty;

        public string CustVal5 = string.Empty;
    }
}
