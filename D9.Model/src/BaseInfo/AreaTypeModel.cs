/*
 * Holds one area record as public fields; the five strings start empty rather than null, and
 * AreaID and ParID start at zero.
 */
namespace D9.Model.BaseInfo
{
    public class AreaTypeModel : Interface.Model.IModel 
    {
        public int AreaID;
        public int ParID;
        public string AreaNO = string.Empty;
        public string AreaName = string.Empty;
        public string AreaAbbName = string.Empty;
        public string Spell = string.Empty;
        public string Remark = string.Empty;
    }
}
