/*
 * Lists VIP card types with Discount, GiveCent and the name of the linked BType, filtered by type
 * name. The left join keeps card types that have no matching BType, and ISNULL gives them an empty
 * BTypeName.
 */
using Galbenia.Web.Script;
using D9.Interface.DAL;
using D9.Interface.Model;
using System.Data;
using System.Linq;
using System.Text;

namespace D9.DAL.BaseInfo.TCSelector
{
    public class TCVipCardTypeDAL : DALParent
    {
        public System.Data.DataTable GetVipCardTypeData(IHashObject param)
        {
            DataTable result = new DataTable();
            string search = string.Empty;
            string searchStr = param.GetValue<string>("SearchStr", string.Empty);
            string exactSearchStr = param.GetValue<string>("ExactSearchStr", string.Empty);

            StringBuilder sql = new StringBuilder();
            sql.Append(" SELECT VipCardTypeID, TypeName AS VipCardTypeName, Discount, GiveCent, VT.BTypeID, ISNULL(B.BTypeName, '') AS BTypeName ");
            sql.Append(" FROM VS_VipCardType VT LEFT JOIN BD_Btype B ON VT.BTypeID = B.BTypeID WHERE ");

            // A non-empty ExactSearchStr takes priority and forces an exact name match; otherwise
            // SearchStr is matched as a substring, and an empty SearchStr matches every non-null
            // TypeName.
            if (exactSearchStr != "")
            {
                sql.Append(" TypeName = @Name ");
                search = exactSearchStr;
            }
            else
            {
                sql.Append(" TypeName LIKE '%'+@Name+'%' ");
                search = searchStr;
            }

            Db.AddParameter("@Name", search);
            return Db.ExecuteSQL(sql.ToString());
        }
    }
}
