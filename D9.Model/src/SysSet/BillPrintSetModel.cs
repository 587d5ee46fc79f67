/*
 * Holds print settings for one bill type as integers: flags for printing in new, saved and posted
 * states, after save or post, direct printing, a copy count, and an export-record count.
 */
using D9.Interface.Model;

namespace D9.Model.SysSet
{
    /// <summary>
    /// 单据打印设置，添加对导出记录是否自动打i的设置
    /// </summary>
    public class BillPrintSetModel : IModel
    {
        public int BillTypeID { get; set; }
        public int NewStatusPrint { get; set; }
        public int SaveStatusPrint { get; set; }
        public int PostStatusPrint { get; set; }
        public int AfterSavePrint { get; set; }
        public int AfterPostPrint { get; set; }
        public int SaveDirectPrint { get; set; }
        public int PostDirectPrint { get; set; }
        public int PrintCount { get; set; }
        public int ExportRecordPrintCount { get; set; }
    }
}
