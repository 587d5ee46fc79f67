/*
 * Records one print of a bill: the bill type and number, PrintEID, the time and IP as text, the
 * print count, and ExcuteType.
 */
using D9.Interface.Model;

namespace D9.Model.SysSet
{
    public class PrintLogModel : IModel
    {
        public int BillTypeID { get; set; }
        public int BillNo { get; set; }
        public int PrintEID { get; set; }
        public string PrintTime { get; set; }
        public int PrintCount { get; set; }
        public string PrintIP { get; set; }
        public int ExcuteType { get; set; }
    }
}
