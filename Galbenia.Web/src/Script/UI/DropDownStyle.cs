/*
 * Four drop-down styles, with DropDown as the zero value.
 */
namespace Galbenia.Web.Script.UI {
    public enum DropDownStyle {
        // 下拉框
        DropDown,
        // 下拉列表
        DropDownList,
        // 组合输入框
        DropDownEdit,
        DropDownSearch,
    }
}
