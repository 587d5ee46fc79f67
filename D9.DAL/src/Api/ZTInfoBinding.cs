/*
 * Links a platform customer to its account-set database. The Customer table in the main database
 * maps a CustomerKey to a DBName, and the D9ZTInfo table inside that database holds the
 * account-set details. SaveCustomer registers the customer row, while BindDb and
 * UpdateZTInfoOfCustomer write D9ZTInfo through UpdateZTInfo. Every outcome reported to interface
 * handlers is built by Success or Failure. All methods work on the caller's Task and add each
 * parameter just before the statement that uses it.
 */
using D9.Interface.Model;
using D9.Model.Api;
using Galbenia.Task;
using StructureMap;

namespace D9.DAL.Api
{
    /// <summary>
    /// 接口DAL共用：主库客户表与账套库 D9ZTInfo 的读写
    /// </summary>
    internal static class ZTInfoBinding
    {
        /// <summary>
        /// 按平台客户标识取账套数据库名；没有客户时返回空串
        /// </summary>
        public static string DbNameOfCustomer(Task db, string customerKey)
        {
            db.AddParameter("@CustomerKey", customerKey);
            object dbname = db.ExecuteScalerSQL("select top 1 DBName from Customer where Customerkey=@CustomerKey");
            // A NULL DBName comes back as DBNull, whose ToString is also empty. So a missing row
            // and a null name both give the empty string, which callers test with
            // IsNullOrWhiteSpace.
            return dbname == null ? string.Empty : dbname.ToString();
        }

        /// <summary>
        /// 把平台的账套信息写进账套库的 D9ZTInfo；model 中为 null 的值保持库中原值
        /// </summary>
        /// <returns>更新的行数</returns>
        public static int UpdateZTInfo(Task db, string dbName, CustomerRegisterModel model)
        {
            // The database name cannot be a parameter: it is quoted as an identifier instead.
            string sql = string.Format(@"update [{0}].dbo.D9ZTInfo set
                                ztname=isnull(@ztname,ztname),
                                authorkey=isnull(@authorkey,authorkey),
                                usercount=isnull(@usercount,usercount),
                                exprtime=isnull(@exprtime,exprtime),
                                createtime=isnull(@createtime,createtime)", QuoteName(dbName));
            // Each isnull(@x, x) keeps the stored value when the parameter is null. For example,
            // with UserNum null and ZTName "A", only ztname changes. The statement has no WHERE,
            // so every row of D9ZTInfo in that database is updated.
            db.AddParameter("@ztname", model.ZTName);
            db.AddParameter("@authorkey", model.Authorkey);
            db.AddParameter("@usercount", model.UserNum);
            db.AddParameter("@exprtime", model.ExpiringDate);
            db.AddParameter("@createtime", model.CreatDate);
            // Returns the number of rows updated; BindDb treats 0 as a database without
            // account-set info.
            return db.ExecuteNonQuerySQL(sql);
        }

        /// <summary>
        /// 把账套信息写进平台客户（CustomerKey）的账套库；客户没有账套库时不写
        /// </summary>
        public static void UpdateZTInfoOfCustomer(Task db, string customerKey, CustomerRegisterModel values)
        {
            // An unknown customer, or one whose DBName is blank, yields an empty name, and then
            // nothing is written.
            string dbname = DbNameOfCustomer(db, customerKey);
            if (!string.IsNullOrWhiteSpace(dbname))
            {
                UpdateZTInfo(db, dbname, values);
            }
        }

        /// <summary>
        /// 绑定资质库信息：平台的账套信息写进账套库 model.DBName 的 D9ZTInfo
        /// </summary>
        public static IResultData BindDb(Task db, CustomerRegisterModel model)
        {
            try
            {
                // Checked first so that a blank DBName never reaches the [..] identifier in
                // UpdateZTInfo.
                if (string.IsNullOrWhiteSpace(model.DBName))
                {
                    return Failure("账套" + model.CompanyName + "没有账套数据库");
                }
                // A count of 0 means D9ZTInfo in that database has no rows.
                if (UpdateZTInfo(db, model.DBName, model) > 0)
                {
                    return Success();
                }
                return Failure("账套库" + model.DBName + "没有账套信息");
            }
            catch (System.Exception ex)
            {
                // Any database error, for example a database name that does not exist, is returned
                // as a failure result instead of being thrown.
                return Failure("绑定账套库失败：" + ex.Message);
            }
        }

        /// <summary>
        /// 在主库客户表登记平台客户；同一客户标识（CustomerKey）已登记且未删除时拒绝
        /// </summary>
        /// <param name="dbInfoId">账套库所在数据库服务器（D9DbInfo.ID），没有时为 null</param>
        public static IResultData SaveCustomer(Task db, CustomerRegisterModel model, object dbInfoId)
        {
            try
            {
                db.AddParameter("@CustomerKey", model.CustomerKey);
                // Only rows with IsDelete=0 count, so a key whose earlier row was deleted can be
                // registered again.
                if (db.ExecuteIntSQL("select count(1) from Customer where Customerkey=@CustomerKey and IsDelete=0") > 0)
                {
                    return Failure("账套" + model.CompanyName + "已登记");
                }
                // A row count of 0 from the insert becomes a failure result rather than an
                // exception.
                if (InsertCustomer(db, model, dbInfoId) > 0)
                {
                    return Success();
                }
                return Failure("账套" + model.CompanyName + "登记失败");
            }
            catch (System.Exception ex)
            {
                return Failure("登记失败：" + ex.Message);
            }
        }

        /// <summary>
        /// Inserts one Customer row with IsDelete fixed at 0 and CustomerID taken from model.ID;
        /// dbInfoId is passed through as given.
        /// </summary>
        private static int InsertCustomer(Task db, CustomerRegisterModel model, object dbInfoId)
        {
            string sql = @"insert into Customer (CustomerID,ServerID,ServerKey,AppID,CompanyName,Contacts,TEL,DBName,UserNum,CreatDate,
                                ExpiringDate,Area,Industry,Comment,IsDelete,Customerkey,ZTName,DBConStr,DbInfoID)
                           values (@CustomerID,@ServerID,@ServerKey,@AppID,@CompanyName,@Contacts,@TEL,@DBName,@UserNum,@CreatDate,
                                @ExpiringDate,@Area,@Industry,@Comment,0,@CustomerKey,@ZTName,@DBConStr,@DbInfoID)";
            db.AddParameter("@CustomerID", model.ID);
            db.AddParameter("@ServerID", model.ServerID);
            db.AddParameter("@ServerKey", model.ServerKey);
            db.AddParameter("@AppID", model.AppID);
            db.AddParameter("@CompanyName", model.CompanyName);
            db.AddParameter("@Contacts", model.Contacts);
            db.AddParameter("@TEL", model.TEL);
            db.AddParameter("@DBName", model.DBName);
            db.AddParameter("@UserNum", model.UserNum);
            db.AddParameter("@CreatDate", model.CreatDate);
            db.AddParameter("@ExpiringDate", model.ExpiringDate);
            db.AddParameter("@Area", model.Area);
            db.AddParameter("@Industry", model.Industry);
            db.AddParameter("@Comment", model.Comment);
            db.AddParameter("@CustomerKey", model.CustomerKey);
            db.AddParameter("@ZTName", model.ZTName);
            db.AddParameter("@DBConStr", model.DBConStr);
            db.AddParameter("@DbInfoID", dbInfoId);
            return db.ExecuteNonQuerySQL(sql);
        }

        /// <summary>
        /// 数据库名按标识符写进 [..]，名中的 ] 双写
        /// </summary>
        public static string QuoteName(string dbName)
        {
            // Only escapes the name; the caller writes the surrounding brackets. For example, a]b
            // becomes a]]b, so [a]]b] names the database a]b. A null name becomes an empty string.
            return (dbName ?? string.Empty).Replace("]", "]]");
        }

        public static IResultData Success()
        {
            // Each call gets a fresh IResultData from the StructureMap container; ErrorCode 0
            // marks success.
            IResultData rd = ObjectFactory.GetInstance<IResultData>();
            rd.IsSuccess = true;
            rd.ErrorCode = 0;
            return rd;
        }

        /// <summary>
        /// 失败结果：提示信息同时放在 Msg 和 CustomData（接口处理类读其中之一）
        /// </summary>
        public static IResultData Failure(string msg)
        {
            IResultData rd = ObjectFactory.GetInstance<IResultData>();
            rd.IsSuccess = false;
            // -1 is the only failure code this class produces.
            rd.ErrorCode = -1;
            rd.Msg = msg;
            rd.CustomData = msg;
            return rd;
        }
    }
}
