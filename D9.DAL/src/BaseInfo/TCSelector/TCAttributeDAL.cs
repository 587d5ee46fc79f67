using Galbenia.Web.Script;
using System.Data;
using System.Text;

namespace D9.DAL.BaseInfo.TCSelector
{
    /// <summary>
    /// 商品属性选择
    /// </summary>
    public class TCAttributeDAL : DALParent
    {
        /// <summary>
        /// 商品的属性值列表
        /// </summary>
        /// <param name="type">"Ppt1" lists the goods' first attribute, any other value the second</param>
        /// <param name="goodsID">商品ID</param>
        /// <param name="pptID">the value of the other attribute already chosen; 0 lists every value</param>
        public DataTable GetGridData(string type, int goodsID, int pptID)
        {
            // The goods' attribute groups (BD_Goods_PptGroup) pair a first and a second attribute;
            // the values are the names in BD_Goods_Ppt1 / BD_Goods_Ppt2.
            bool isFirst = type == "Ppt1";
            string field = isFirst ? "Ppt1ID" : "Ppt2ID";
            string otherField = isFirst ? "Ppt2ID" : "Ppt1ID";
            string table = isFirst ? "BD_Goods_Ppt1" : "BD_Goods_Ppt2";

            StringBuilder sql = new StringBuilder();
            sql.AppendFormat("SELECT DISTINCT b.{0}, c.Value FROM BD_Goods a", field);
            sql.Append(" INNER JOIN BD_Goods_PptGroup b ON a.PptGroupID = b.PptGroupID");
            sql.AppendFormat(" INNER JOIN {0} c ON b.{1} = c.{1}", table, field);
            sql.Append(" WHERE a.GoodsID = @GoodsID");
            if (pptID != 0)
            {
                sql.AppendFormat(" AND b.{0} = @PptID", otherField);
                Db.AddParameter("@PptID", pptID);
            }
            sql.AppendFormat(" ORDER BY b.{0}", field);
            Db.AddParameter("@GoodsID", goodsID);
            return Db.ExecuteSQL(sql.ToString());
        }
    }
}
