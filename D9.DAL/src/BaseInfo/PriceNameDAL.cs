/*
 * Data access for price names, where a price counts as in use once it has a non-empty DisplayName.
 * UpdatePriceName sets a display name, which moves the price from the GetSetData list into the
 * in-use lists; Delete clears it back to '', which moves it back. IsDelete tells whether any
 * business partner still uses the price as its PriceLvl. GetData and GetSetData open their own
 * Task on ConnString, while the other methods run on the DbHelper the caller passes in.
 */
namespace D9.DAL.BaseInfo
{
    using System.Data;
    using D9.Interface.Model;
    using Galbenia.Task;
    using Galbenia.Web.Script;

    /// <summary>
    /// 价格名称（BD_PriceName：PriceID、PriceName、DisplayName、ColName）；设了显示名称的价格是当前公司用的价格。
    /// 没有传入连接的方法自己打开构造时给的连接
    /// </summary>
    public class PriceNameDAL : DALParent
    {
        /// <summary>
        /// ISNULL folds NULL into '', so a price whose DisplayName is either NULL or empty is left
        /// out. DisplayName is returned under the name PriceName, so callers see the company's
        /// label.
        /// </summary>
        private const string UsedPriceSql = "SELECT PriceID,DisplayName AS PriceName,ColName FROM dbo.BD_PriceName WHERE ISNULL(DisplayName,'')<>'' ORDER BY PriceID";

        public PriceNameDAL(string connString, string dbName) : base(connString, dbName)
        {
        }

        /// <summary>
        /// 当前公司的价格（PriceID、PriceName 为显示名称）放入 Data
        /// </summary>
        public void GetData(IResultData result)
        {
            // The using block disposes the Task once the rows have been read.
            using (Task db = new Task(ConnString))
            {
                result.Data = db.Select(UsedPriceSql);
                result.IsSuccess = true;
            }
        }

        /// <summary>
        /// 价格名称设置的列表
        /// </summary>
        public DataTable GetReportDataTable(DbHelper db)
        {
            // Uses the same filter and order as UsedPriceSql, but returns all four columns under
            // lower-case aliases.
            return db.ExecuteSQL("SELECT PriceID AS priceid,PriceName AS pricename,DisplayName AS displayname,ColName AS colname FROM dbo.BD_PriceName WHERE ISNULL(DisplayName,'')<>'' ORDER BY PriceID");
        }

        /// <summary>
        /// 还可以启用的价格（没有显示名称的）
        /// </summary>
        public IHashObjectList GetSetData()
        {
            using (Task db = new Task(ConnString))
            {
                return db.Select("SELECT PriceID AS priceid,PriceName AS pricename,DisplayName AS displayname FROM dbo.BD_PriceName WHERE ISNULL(DisplayName,'')='' ORDER BY PriceID");
            }
        }

        /// <summary>
        /// 设置价格的显示名称
        /// </summary>
        public bool UpdatePriceName(int priceid, string displayName, DbHelper db)
        {
            db.AddParameter("@PriceID", priceid);
            db.AddParameter("@DisplayName", displayName);
            // Returns true only when a row with that PriceID exists and was updated; an unknown id
            // gives false.
            return db.ExecuteNonQuerySQL("UPDATE dbo.BD_PriceName SET DisplayName=@DisplayName WHERE PriceID=@PriceID") > 0;
        }

        /// <summary>
        /// 停用价格：清空显示名称
        /// </summary>
        public bool Delete(int priceid, DbHelper db)
        {
            db.AddParameter("@PriceID", priceid);
            // The display name is cleared to '' rather than the row being deleted, so the price
            // stays and GetSetData lists it again.
            return db.ExecuteNonQuerySQL("UPDATE dbo.BD_PriceName SET DisplayName='' WHERE PriceID=@PriceID") > 0;
        }

        /// <summary>
        /// 没有往来单位以它为价格等级（PriceLvl）时可以删除
        /// </summary>
        public bool IsDelete(int priceid, DbHelper db)
        {
            db.AddParameter("@PriceID", priceid);
            return db.ExecuteIntSQL("SELECT COUNT(1) FROM dbo.BD_Btype WHERE PriceLvl=@PriceID") == 0;
        }
    }
}
