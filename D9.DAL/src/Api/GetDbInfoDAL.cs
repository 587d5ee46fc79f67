/*
 * Reads the first D9DbInfo record registered for an app into a D9DBInfo_Model. Text and a DBNull
 * check on DBType map each column into the model.
 */
using System;
using System.Data;
using D9.Model.Api;

namespace D9.DAL.Api
{
    /// <summary>
    /// 获取应用的数据库服务器信息
    /// </summary>
    public class GetDbInfoDAL : DALParent
    {
        /// <summary>
        /// 应用（appid）登记的第一个数据库服务器
        /// </summary>
        /// <returns>数据库信息；没有登记时为空对象</returns>
        public D9DBInfo_Model GetConnstr(string appid)
        {
            // The order by ID makes "first" the record with the lowest ID, so the same server is
            // chosen on every call.
            string sql = "select top 1 ID,AppID,ConfigName,ServerNode,AccessKey,DBPath,DBType,LinkPath,Point,UserName,PassWord,AccessKeySecret,ServerKey,BakPath from D9DbInfo where appid=@appid order by ID";
            this.Db.AddParameter("@appid", appid);
            DataRow row = this.Db.ExecuteFirstRowSQL(sql);
            D9DBInfo_Model model = new D9DBInfo_Model();
            // With no record, the caller still gets a model, with ID 0 and null texts, instead of
            // null.
            if (row == null)
            {
                return model;
            }
            model.ID = Convert.ToInt32(row["ID"]);
            model.AppID = Text(row, "AppID");
            model.ConfigName = Text(row, "ConfigName");
            model.ServerNode = Text(row, "ServerNode");
            model.AccessKey = Text(row, "AccessKey");
            model.DBPath = Text(row, "DBPath");
            // A NULL DBType becomes 0.
            model.DBType = row["DBType"] == DBNull.Value ? 0 : Convert.ToInt32(row["DBType"]);
            model.LinkPath = Text(row, "LinkPath");
            model.Point = Text(row, "Point");
            model.UserName = Text(row, "UserName");
            model.PassWord = Text(row, "PassWord");
            model.AccessKeySecret = Text(row, "AccessKeySecret");
            model.ServerKey = Text(row, "ServerKey");
            model.BakPath = Text(row, "BakPath");
            return model;
        }

        /// <summary>
        /// Returns null for a NULL column rather than "", so the model keeps a missing value apart
        /// from an empty one.
        /// </summary>
        private static string Text(DataRow row, string column)
        {
            return row[column] == DBNull.Value ? null : row[column].ToString();
        }
    }
}
