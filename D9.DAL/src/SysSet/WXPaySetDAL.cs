/*
 * Reads and writes the WeChat settings kept as name/value rows in OT_OtherConfig, and keeps a
 * cache of them current. Each method opens its own Task on ConnString and disposes it when done.
 * QueryData and QueryConfigValue read selected ConfigID rows. SaveCfg writes four of them as text,
 * then rereads every ConfigBelong 4 row through QueryWXPaySetDataForCache, returns that set to the
 * caller and replaces the cache that CreateCache defines.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using D9.Interface.Model;
using D9.Cache;
using Galbenia.Task;

namespace D9.DAL.SysSet
{
    /// <summary>
    /// 微信参数数据处理
    /// </summary>
    public class WXPaySetDAL : DALParent
    {
        private const int HourRatio = 100000;
        private const int MinuteRatio = 1000;
        private const int Radix = 100000;

        #region 有参构造器
        /// <summary>
        /// 有参构造器
        /// </summary>
        /// <param name="conString"></param>
        /// <param name="cacheName"></param>
        public WXPaySetDAL(string conString, string cacheName) : base(conString, cacheName)
        {

        } 
        #endregion

        #region 无参构造器
        /// <summary>
        /// 无参构造器
        /// </summary>
        public WXPaySetDAL()
        {

        }
        #endregion

        #region 查询微信参数Data
        /// <summary>
        /// 查询微信参数Data
        /// </summary>
        /// <returns></returns>
        public IHashObject QueryData()
        {
            // ret stays null until the first row arrives; each ConfigName becomes a key holding
            // its raw ConfigValue.
            IHashObject ret = null;
            string wxSql = " select ConfigName,ConfigValue from OT_OtherConfig where ConfigID in (102,104,105,106) ";
            using (Task db = new Task(ConnString))
            {
                foreach (DataRow dr in db.ExecuteSQL(wxSql).Rows)
                {
                    if (ret == null)
                        ret = new HashObject();

                    ret[dr["ConfigName"].ToString()] = dr["ConfigValue"];
                }
            }
            // SaveCfg stores this value as HH:mm text, so it is turned back into a DateTime here
            // before returning.
            ret["DownloadWXBillTime"] = ret.GetValue<DateTime>("DownloadWXBillTime");
            return ret;
        }
        #endregion

        #region 查询一项微信参数
        /// <summary>
        /// 一项微信参数：OT_OtherConfig 中 ConfigID 为 configID 的 ConfigValue；没有或为空时为 null
        /// </summary>
        /// <param name="configID"></param>
        /// <returns></returns>
        public object QueryConfigValue(int configID)
        {
            using (Task db = new Task(ConnString))
            {
                db.AddParameter("@ConfigID", configID);
                DataTable dt = db.ExecuteSQL("SELECT ConfigValue FROM OT_OtherConfig WHERE ConfigID = @ConfigID");
                // Only the first matching row is used.
                if (dt.Rows.Count == 0 || dt.Rows[0]["ConfigValue"] == DBNull.Value)
                {
                    return null;
                }
                return dt.Rows[0]["ConfigValue"];
            }
        }
        #endregion

        #region 保存微信参数
        /// <summary>
        /// 保存微信参数
        /// </summary>
        /// <param name="data"></param>
        /// <param name="result"></param>
        public void SaveCfg(IHashObject data, ref IResultData result)
        {
            // A missing SubMchID or SubAppID is saved as an empty string rather than null.
            string SubMchID = data.GetValue<string>("SubMchID", "");
            string SubAppID = data.GetValue<string>("SubAppID", "");
            // AutoDownLoadWXBill defaults to on when absent and is stored as "1" or "0".
            string AutoDownLoadWXBill = data.GetValue<bool>("AutoDownLoadWXBill", true) ? "1" : "0";
            // Only the 24-hour time of day is kept: a time of 7:05 PM is stored as "19:05", and
            // the date is dropped.
            string DownloadWXBillTime = data.GetValue<DateTime>("DownloadWXBillTime").ToString("HH:mm");

            // The four updates go as one batch with no explicit transaction, each pairing one
            // input with a fixed ConfigID.
            string sql = @"Update OT_OtherConfig set ConfigValue = @SubAppID where ConfigID = 102
                           Update OT_OtherConfig set ConfigValue = @SubMchID where ConfigID = 104 
                           Update OT_OtherConfig set ConfigValue = @AutoDownLoadWXBill where ConfigID = 105
                           Update OT_OtherConfig set ConfigValue = @DownloadWXBillTime where ConfigID = 106";

            using (Task db = new Task(ConnString))
            {
                db.AddParameter("@SubMchID", SubMchID);
                db.AddParameter("@SubAppID", SubAppID);
                db.AddParameter("@AutoDownLoadWXBill", AutoDownLoadWXBill);
                db.AddParameter("@DownloadWXBillTime", DownloadWXBillTime);
                try
                {
                    db.ExecuteNonQuerySQL(sql);
                    result.IsSuccess = true;

                    //更新缓存和失效缓存
                    if (result.IsSuccess)
                    {
                        // Rereading from the database puts every ConfigBelong 4 row into the
                        // result and the cache, not only the four just written.
                        IHashObject cacheData = QueryWXPaySetDataForCache();
                        result.CustomData = cacheData;

                        // The old cache entry is invalidated before the fresh set is stored.
                        CacheHelper.InvalidData();
                        CacheHelper.SetData(cacheData);
                    }
                }
                catch
                {
                    // Any exception ends here and reports the fixed save-failure message,
                    // including one from the reread or the cache refresh after the update has
                    // already run.
                    result.IsSuccess = false;
                    result.CustomData = "数据保存失败，请重试！";
                }
            }
        } 
        #endregion

        #region 重写创建缓存对象 CreateCache
        /// <summary>
        /// 创建缓存对象
        /// </summary>
        /// <returns>返回缓存对象</returns>
        protected override IDataCache CreateCache()
        {
            // The cache is an Http2-type store built from CacheProfile under the "wx" and "config"
            // names.
            return CacheManager.CreateCache(CacheType.Http2,
                CacheProfile,
                "wx", "config");
        }
        #endregion

        #region 查询微信缓存数据 QueryWXPaySetDataForCache
        /// <summary>
        /// 查询微信缓存数据
        /// </summary>
        /// <returns></returns>
        public IHashObject QueryWXPaySetDataForCache()
        {
            // Returns null when no row has ConfigBelong 4; otherwise it holds one entry per row,
            // keyed by ConfigName.
            IHashObject ret = null;
            string sql = " select ConfigName,ConfigValue from OT_OtherConfig where ConfigBelong = 4 ";
            using (Task db = new Task(ConnString))
            {
                foreach (DataRow dr in db.ExecuteSQL(sql).Rows)
                {
                    if (ret == null)
                        ret = new HashObject();

                    ret[dr["ConfigName"].ToString()] = dr["ConfigValue"];
                }
            }
            return ret;
        } 
        #endregion

    }
}
