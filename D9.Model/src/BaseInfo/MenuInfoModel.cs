/*
 * Holds one system menu entry with its ids, caption, hot key and web address; ParID, Lvl and
 * OrderID are kept as plain integers.
 */
namespace D9.Model.BaseInfo
{
    /// <summary>
    /// 系统菜单
    /// </summary>
    public class MenuInfoModel
    {
        public int MenuID { get; set; }
        public string MenuName { get; set; }
        public string Caption { get; set; }
        public int ParID { get; set; }
        public int Lvl { get; set; }
        public int OrderID { get; set; }
        public string HotKey { get; set; }
        public string WebURL { get; set; }
    }
}
