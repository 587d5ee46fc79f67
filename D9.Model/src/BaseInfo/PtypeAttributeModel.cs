/*
 * Uses auto-properties with no initializers: Code, Name, Type and Remark start null, and PptID
 * starts at zero.
 */
using System;

namespace D9.Model.BaseInfo
{
    public class PtypeAttributeModel : Interface.Model.IModel 
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public int PptID { get; set; }
        public string Remark { get; set; }
    }
}
