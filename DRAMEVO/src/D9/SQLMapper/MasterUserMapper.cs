/*
 * Writes master-user rows under the caller's transaction: InstaData inserts a user with a zero
 * login count, empty server key and fixed path, or, if the username already exists, replaces only
 * its password.
 */
using System.Data;
using Dapper;
using D9.Model;

namespace D9.SQLMapper
{
    public class MasterUserMapper:BaseMapper
    {
        public MasterUserMapper(IDbConnection conn) : base(conn) { }
        public int InstaData(MasterUserModel model, IDbTransaction tran)
        {
            var sql = @"
            IF NOT EXISTS(SELECT  1 FROm Masteruser where username=@username)
            BEGIN
               INSERT INTO  Masteruser(UserName,[Password],loginCount,ServerKey,userpath)
                VALUES(@UserName,@Password,0,'','000001')
                SELECT 1 as execResult
            END
            ELSE 
                UPDATE Masteruser SET [Password]=@Password WHERE USERNAME=@username
                SELECT 1 as execResult";
            // Both branches yield 1 as the scalar, so the result cannot tell an insert from an
            // update.
            return DBHelper.ExecuteScalar<int>(sql, new{username=model.UserName,password= model.Password}, tran);
        }
    }
}
