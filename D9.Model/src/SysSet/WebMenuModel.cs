/*
 * Holds one web menu entry: its id, name, caption, hot key and URL, plus ParID, Lvl, OrderID, Stt
 * and the IsRoot, IsGroup and IsAllowShow values, all stored as plain integers.
 */
using D9.Interface.Model;
using System.Xml.Serialization;

namespace D9.Model.SysSet
{
    public class WebMenuModel
    {
        public int MenuID { get; set; }
        public string MenuName { get; set; }
        public string Caption { get; set; }
        public int ParID { get; set; }
        public int Lvl { get; set; }
        public int IsRoot { get; set; }
        public int OrderID { get; set; }
        public string HotKey { get; set; }
        public string WebURL { get; set; }
        public int Stt { get; set; }
        public int IsGroup { get; set; }
        public int IsAllowShow { get; set; }
    }
}
