/*
 * Serves the area-type selector: GetData hands the caller's parameters to the UP_BD_TCAreaTypeList
 * procedure, and GetParID returns an area's ParID from BD_Area.
 */
using Galbenia.Web.Script;
using D9.Interface.DAL;
using D9.Interface.Model;
using System.Data;

namespace D9.DAL.BaseInfo.TCSelector
{
    public class TCAreaTypeDAL : DALParent
    {
        public DataTable GetData(IHashObject param)
        {
            return Db.ExecuteProcedure("UP_BD_TCAreaTypeList", param);
        }

        public int GetParID(int areaId)
        {
            return Db.ExecuteIntSQL(string.Format("SELECT ParID FROM BD_Area WHERE AreaID ={0}", areaId));
        }
    }
}
