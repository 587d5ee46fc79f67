/*
 * The values match what is kept in BaseType, so renumbering would misread stored selections.
 */
namespace D9.BaseInfo
{
    /// <summary>
    /// 操作员最后选择的基本资料种类（OT_LastSelectedBaseInfo.BaseType），选择器据此定位上次选择的记录
    /// </summary>
    public enum SelectedProductSpe
    {
        往来单位 = 1,
        职员 = 2,
        部门 = 3,
        仓库 = 4,
        商品 = 5,
        账户 = 6,
        转入仓库 = 7,
        转出仓库 = 8
    }
}
