/*
 * Thin business layer over AboutSoftDAL for account, registration, configuration and package-date
 * information. Each call creates a new DAL and, in most methods, a connection from the inherited
 * CreateDB using the given connection string. The connection is disposed by a using block when the
 * call ends. No state is kept between calls, so the methods can be called in any order.
 */
using System.Collections.Generic;
using System.Data;
using Galbenia.Web.Script;
using D9.DAL.SysSet;
using D9.Model;
using D9.Model.SysSet;
using System.Data.Common;
using D9.DogHelper;
using MyGJP.SDK;

namespace D9.BLL.SysSet
{
    public class AboutSoftBLL : BaseBLLParent
    {
        public D9AccountModel getregistresult(string ztname, string dbname, string connstring)
        {
            // This initial instance is replaced by whatever the DAL returns.
            D9AccountModel resultmodel = new D9AccountModel();
            AboutSoftDAL dal = new AboutSoftDAL();
            using (IDbConnection conn = CreateDB(connstring))
            {
                resultmodel = dal.getregistresult(conn, ztname, dbname);
            }
            return resultmodel;
        }

        public bool CheckAccountInfo(string connstring)
        {
            AboutSoftDAL dal = new AboutSoftDAL();
            using (IDbConnection conn = CreateDB(connstring))
            {
                // Returning inside using still disposes the connection before the caller gets the
                // result.
                return dal.CheckAccountInfo(conn);
            }
        }

        /// <summary>
        /// 获取账套信息
        /// </summary>
        /// <returns></returns>
        public D9ZTInfoModel GetAccountInfo(string connstring)
        {
            AboutSoftDAL dal = new AboutSoftDAL();
            using (IDbConnection conn = CreateDB(connstring))
            {
                return dal.GetAccountInfo(conn);
            }
        }

        /// <summary>
        /// 服务工程师配置
        /// </summary>
        /// <returns></returns>
        public List<OtherConfigModel> GetOtherConfig(string connstring)
        {
            AboutSoftDAL dal = new AboutSoftDAL();
            using (IDbConnection conn = CreateDB(connstring))
            {
                return dal.getOtherConfig(conn);
            }
        }

        /// <summary>
        /// 获取软件打包时间
        /// </summary>
        /// <returns></returns>
        public string getPackDate(string connstring)
        {
            AboutSoftDAL dal = new AboutSoftDAL();
            using (IDbConnection conn = CreateDB(connstring))
            {
                // The DAL receives the connection string, not conn, although conn is still opened
                // and disposed here.
                return dal.getPackDate(connstring);
            }
        }

        /// <summary>
        /// 获取关于我们的其它信息
        /// </summary>
        /// <returns></returns>
        public DataTable getOtherCfg(string connstring)
        {
            // No connection is created here; the DAL works from the string directly.
            return new AboutSoftDAL().getOtherCfg(connstring);
        }
    }
}
