/*
 * Adds operators by ElyID while keeping to a licensed user limit, and reads a name from d9ztinfo
 * and the licensed user count. AddList counts the current operators whose ElyID is not 1 and
 * rejects the whole batch if the new total would go over UserCount. Otherwise it builds one batch
 * of conditional inserts and runs it in a single call.
 */
using Galbenia;
using Galbenia.Web.Script;
using Dapper;
using D9.Interface.DAL;
using D9.Interface.Model;
using StructureMap;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace D9.DAL.BaseInfo.TCSelector
{
    public class TCOperatorDAL : DALParent
    {
        public IResultData AddList(IList objList, int UserCount, bool isTryOut)
        {
            var resultData = ObjectFactory.GetInstance<IResultData>();
            //获取当前操作员数量
            var curUserCount =  Db.ExecuteIntSQL("SELECT Count(1) FROM dbo.SS_Operator WHERE ElyID<>1");
            //操作员数量 + 添加的数量是否大于 授权的最大用户数
            if ((curUserCount + objList.Count) > UserCount)
            {
                resultData.CustomData = isTryOut ? "试用版不能添加超过最大1个授权用户数" : "添加后操作员将超过授权最大用户数，不能添加";
                resultData.IsSuccess = false;
                return resultData;
            }
            string sql = "";
            foreach(HashObject tempObj in objList)
                sql += string.Format(
                    "IF NOT EXISTS(SELECT 1 FROM dbo.SS_Operator WHERE ElyID={0}) " 
                    + "INSERT INTO dbo.SS_Operator(ElyID)VALUES({0}) "
                    , tempObj.GetValue<int>("ElyID"));
            // Any exception is caught here and reported only through CustomData and IsSuccess =
            // false.
            try
            {
                Db.ExecuteNonQuerySQL(sql);
                resultData.IsSuccess = true;
            }
            catch 
            {
                resultData.CustomData = "操作员添加失败";
                resultData.IsSuccess = false;
            }
            return resultData;
        }

        public string GetZTName()
        {
            string result = string.Empty;
            String sql = string.Format(" SELECT ztname FROM d9ztinfo WHERE ztnumber=@ztnumber");
            Db.AddParameter("@ztnumber", 710);
            IHashObject row = Db.SelectFirstRow(sql);
            if (row != null)
            {
                result = row.GetValue<string>("ztname");
            }
            return result;
        }

        public int GetUserCount()
        {
            // Reads usercount from the first row; int.Parse throws if the value is not numeric.
            return int.Parse(Db.ExecuteFirstRowSQL("select usercount from dbo.d9ZTInfo ")["usercount"].ToString());
        }
    }
}
