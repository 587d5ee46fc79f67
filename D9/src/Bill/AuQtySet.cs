/*
 * Builds the unit list for one goods item, read from the page's GoodsID parameter, and hands it to
 * the page through Context under "GridDataSource". Initialize runs the base setup and then queries
 * BD_Goods_Price with the current session's connection string.
 */
using System;
using Galbenia.Web.Script;
using System.Data;
using Galbenia.Task;

namespace D9.Bill
{
    [NoNeedLogin]
    public class AuQtySet : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            // The GoodsID parameter is converted to an integer before the query, so a non-numeric
            // value fails here rather than in SQL.
            Context["GridDataSource"] = intiDataSource(Convert.ToInt32(pageParams["GoodsID"]),BLL.SessionManager.ConnectionString);
        }

        public DataTable intiDataSource(int GoodsID,string conString)
        {
            DataTable dt = new DataTable();
            // The using block disposes the Task once ExecuteSQL has returned its table.
            using (Galbenia.Task.Task db = new Galbenia.Task.Task(conString))
            {
                // UnitID 1 is the base unit, and 2 and 3 are auxiliary units. Any other ID gets a
                // null name. Rows come out ordered by UnitID.
                string sql = @"SELECT UnitID,
                       CASE UnitID 
                        WHEN 1 THEN 
	                        '基本单位'
                        WHEN 2 THEN
	                        '辅助单位1'
                        WHEN 3 THEN
	                        '辅助单位2'
                       END [UnitBaseName],
                       Unit,
                       Convfactor
                        FROM BD_Goods_Price WHERE GoodsID = @GoodsID ORDER BY UnitID";
                db.AddParameter("@GoodsID ", GoodsID);
                dt = db.ExecuteSQL(sql);
            }
            return dt;
        }
    }
}
