/*
 * Holds one unit of measure as an id, code, name and remark, and is typed as an IModel.
 */
using D9.Interface.Model;

namespace D9.Model.BaseInfo
{
    /// <summary>
    /// 计量单位
    /// </summary>
    public class UnitCommonModel : IModel
    {
        public int Id { get; set; }
        public string UnitCode { get; set; }
        public string UnitName { get; set; }
        public string Remark { get; set; }
    }
}
