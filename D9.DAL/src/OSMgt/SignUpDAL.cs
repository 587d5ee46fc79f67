/*
 * Keeps one company's name, app key and app secret in OS_Company. DeleteOSG empties the table,
 * BindOSG inserts a row and GetOSGData reads one row back. Calling DeleteOSG before BindOSG leaves
 * a single row, so the read is predictable.
 */
using Galbenia.Web.Script;
using D9.Interface.Model;

namespace D9.DAL.OSMgt
{
    /// <summary>
    /// 营销授权
    /// </summary>
    public class SignUpDAL : DALParent
    {
        public int BindOSG(IHashObject _params)
        {
            try
            {
                string sql = "INSERT INTO OS_Company(CompanyName,AppKey,appsecret) VALUES(@CompanyName,@AppKey,@appsecret)";


                // The company name comes from the "bcompanyname" key, while the other two
                // parameters use keys that match their column names.
                Db.AddParameter("@CompanyName", _params["bcompanyname"]);
                Db.AddParameter("@AppKey", _params["appkey"]);
                Db.AddParameter("@appsecret", _params["appsecret"]);

                // Returns the affected row count, which is 1 for a successful insert; any
                // exception is swallowed and reported as 0.
                return Db.ExecuteNonQuerySQL(sql);
            }
            catch
            {
                return 0;
            }
        }//end fun


        public bool DeleteOSG()
        {
            try
            {
                string sql = "TRUNCATE table OS_Company";

                // TRUNCATE removes every row, and the method reports true even when the table was
                // already empty.
                Db.ExecuteNonQuerySQL(sql);
                return true;
            }
            catch
            {
                return false;
            }
        }//end fun
        public IHashObject GetOSGData()
        {
            try
            {
                string sql = "SELECT TOP 1 companyname,appkey,appsecret FROM OS_Company";

                // A missing row is turned into an empty HashObject, so callers never get null,
                // even when an error occurs.
                return Db.SelectFirstRow(sql) ?? new HashObject();
            }
            catch
            {
                return new HashObject();
            }
        }


    }//end class
}//end namespace
