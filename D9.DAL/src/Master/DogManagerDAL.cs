using System.Data;
using Dapper;

namespace D9.DAL.Master
{
    /// <summary>
    /// The dongle columns of an account in D9AccountList (DogNumber, CloudExpiringDate, remark).
    /// An account is named by its FullName (the pages' ztname) or its AId.
    /// </summary>
    public class DogManagerDAL
    {
        /// <summary>
        /// 修改账套备注
        /// </summary>
        public static int updateAccountRemark(IDbConnection db, string aid, string remark)
        {
            return db.Execute("update D9AccountList set remark=@remark where aid=@aid", new { remark, aid });
        }

        /// <summary>
        /// 加密锁号是否已被其他账套使用
        /// </summary>
        public static bool ExistsDogNumber(IDbConnection db, string dogNumber, string ztname)
        {
            return db.ExecuteScalar<int>("select count(1) from D9AccountList where DogNumber=@dogNumber and FullName<>@ztname", new { dogNumber, ztname }) > 0;
        }

        /// <summary>
        /// 账套是否已绑定该加密锁
        /// </summary>
        public static bool DogNumberIsBind(IDbConnection db, string dogNumber, string ztname)
        {
            return db.ExecuteScalar<int>("select count(1) from D9AccountList where DogNumber=@dogNumber and FullName=@ztname", new { dogNumber, ztname }) > 0;
        }

        /// <summary>
        /// 修改账套的云到期日，返回修改的行数
        /// </summary>
        public static int updateCloudExpiringDate(IDbConnection db, string ztname, string cloudExpiringDate)
        {
            return db.Execute("update D9AccountList set CloudExpiringDate=@cloudExpiringDate where FullName=@ztname", new { cloudExpiringDate, ztname });
        }
    }
}
