/*
 * Holds an operation log header: business name, type and record id, operation type, user and time,
 * and the bill's code, date and state as text.
 */
namespace D9.Model.OperationLog
{
    public class OperationLogIndexModel
    {
        public string BusinessName { get; set; }
        public int BusinessTypeID { get; set; }
        public long BusinessIndexID { get; set; }
        public int OperationType { get; set; }
        public string CreateUser { get; set; }
        public string CreateTime { get; set; }
        public string BillCode { get; set; }
        public string BillDate { get; set; }
        public string BillState { get; set; }
    }
}
