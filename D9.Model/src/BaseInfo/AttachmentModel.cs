/*
 * Holds one attachment record: the file's bytes and type, its name, its size kept as text, a user
 * id and time, a remark, and the bill number and bill type it belongs to.
 */
using System;
using D9.Interface.Model;

namespace D9.Model.BaseInfo
{
    public class AttachmentModel : IModel
    {
        public int AttachmentID { get; set; }
        public string AttachmentName { get; set; }
        public string AttachmentSize { get; set; }
        public int AttachmentUser { get; set; }
        public DateTime AttachmentTime { get; set; }
        public string AttachmentRemark { get; set; }
        public int BillNo { get; set; }
        public int BillType { get; set; }
        public byte[] AttachmentData { get; set; }
        public string AttachmentType { get; set; }
    }
}
