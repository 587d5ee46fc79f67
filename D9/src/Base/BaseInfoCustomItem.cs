/*
 * Manages the custom item settings for goods and btype. Initialize loads both lists through one
 * stored procedure, type 0 for goods and type 1 for btype, and puts them in Context under obj.
 * SaveData replaces the contents of both tables in one transaction from the two arrays the client
 * sends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Galbenia.Web.Script;
using D9.Interface.BLL;
using D9.BLL.BaseInfo;
using D9.Interface.Model;
using D9.Common;
using System.Data;
using D9.Model;

namespace D9.Base
{
    /// <summary>
    /// 档案、商品自定义项设置
    /// </summary>
    public class BaseInfoCustomItem : BasePageParent<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();
            IHashObject values = new HashObject();

            values["goods"] = GetDataSource(0);
            values["btype"] = GetDataSource(1);
            Context["obj"] =values;

        }

         IHashObjectList GetDataSource(int type)
        {
            using (DbHelper task = new DbHelper(BLL.SessionManager.ConnectionString))
            {
                task.AddParameter("@type", type);
                return task.ProcedureSelect("UP_BD_BaseInfoCustomItemQuery");
            }
         }
        [Galbenia.Web.Ajax.WebMethod]
        public IHashObjectList GetBaseItem()
        {
            using (DbHelper task = new DbHelper(BLL.SessionManager.ConnectionString))
            {
                // Returns the custom types as id and name columns.
                return task.Select(@"SELECT CustTypeID id,TypeName name FROM dbo.BD_Custom_Type ");
            }
        }
        [Galbenia.Web.Ajax.WebMethod]
        public bool SaveData(object[] data1, object[] data2)
        {
            StringBuilder sb = new StringBuilder();
            // Both tables are emptied first, so the saved state is exactly what data1 and data2
            // contain. The truncates run inside the same transaction as the inserts.
            sb.Append("TRUNCATE TABLE BD_Goods_CustomItem TRUNCATE TABLE BD_BType_CustomItem ");

            sb.Append(" INSERT INTO BD_Goods_CustomItem(" +
                        " CustItemID,CustItemName,IsShow,Source,SourceType)" +
                        " VALUES ");
            StringBuilder value = new StringBuilder();
            List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();
            // index keeps counting across both arrays so parameter names stay unique in the single
            // batch. Example: two goods items use @p0_* and @p1_*, and one btype item then uses
            // @p2_*.
            int index = 0;
            foreach (HashObject item in data1)
            {
                string temp = string.Format("(@p{0}_0,@p{0}_1,@p{0}_2,@p{0}_3,@p{0}_4),", index);
                AddItemParameters(parameters, index, item);
                index++;
                value.Append(temp);
            }
            // TrimEnd drops the comma after the last row. An empty array leaves an INSERT with no
            // rows, so the statement fails and SaveData rolls back and returns false.
            sb.Append(value.ToString().TrimEnd(','));


            // Clearing keeps the goods rows from being repeated in the btype insert.
            value.Clear();

            sb.Append(" INSERT INTO BD_BType_CustomItem(" +
                        " CustItemID,CustItemName,IsShow,Source,SourceType)" +
                        " VALUES ");
            foreach (HashObject item in data2)
            {
                string temp = string.Format("(@p{0}_0,@p{0}_1,@p{0}_2,@p{0}_3,@p{0}_4),", index);
                AddItemParameters(parameters, index, item);
                index++;
                value.Append(temp);
            }
            sb.Append(value.ToString().TrimEnd(','));

            using (DbHelper task = new DbHelper(BLL.SessionManager.ConnectionString))
            {
               foreach (KeyValuePair<string, object> parameter in parameters)
               {
                   task.AddParameter(parameter.Key, parameter.Value);
               }
               task.BeginTransaction();
               try
               {
               task.ExecuteNonQuerySQL(sb.ToString());
               task.CommitTransaction();
               }
               catch
               {
                   // Any failure rolls back both the truncates and the inserts and is reported
                   // only as false.
                   task.RollbackTransaction();
                   return false;
               }
               return true;
            }
          
        }

        private static void AddItemParameters(List<KeyValuePair<string, object>> parameters, int index, HashObject item)
        {
            string[] keys = { "CustItemID", "CustItemName", "IsShow", "Source", "SourceType" };
            for (int i = 0; i < keys.Length; i++)
            {
                // Each item must supply the five columns under these keys; position i in the key
                // list becomes the suffix of the parameter name, and a null value is sent as
                // DBNull.
                parameters.Add(new KeyValuePair<string, object>(string.Format("@p{0}_{1}", index, i), item[keys[i]] ?? DBNull.Value));
            }
        }

    }
}
