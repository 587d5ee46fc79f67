/*
 * Runs the UP_BD_TCPTtypeList procedure with the caller's parameters for a selector list, and
 * returns a warehouse's name as text, taken from the first column of the first matching BD_Whs
 * row.
 */
using Galbenia.Web.Script;
using D9.Interface.DAL;
using D9.Interface.Model;
using System.Data;

namespace D9.DAL.BaseInfo.TCSelector
{
    public class TCPTtypeDAL : DALParent
    {
        public DataTable GetData(IHashObject param)
        {
            return Db.ExecuteProcedure("UP_BD_TCPTtypeList", param);
        }

        public string GetWhsName(int whsID)
        {
            string sql = string.Format("SELECT WhsName FROM BD_Whs WHERE WhsID = {0}",whsID);
            return Db.ExecuteFirstRowSQL(sql)[0].ToString();
        }
    }
}
