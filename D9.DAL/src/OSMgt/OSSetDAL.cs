using System;
using System.Data;
using D9.Cache;
using D9.Interface.Model;
using D9.Model;
using D9.Model.OSMgt;
using Galbenia.Task;
using Galbenia.Web.Script;

namespace D9.DAL.OSMgt
{
    /// <summary>
    /// 网店对接设置. Every OSConfigKey names its place: the order settings are rows of
    /// OS_OtherConfig (or OT_OtherConfig) with the key's rank as ConfigID, the posting settings
    /// (往来单位 and 账户 of the generated bills) are the key's column in the shop's OS_PostConfig
    /// row. The DAL opens its own connection, as the order settings are read outside any BLL.
    /// </summary>
    public class OSSetDAL : DALParent
    {
        private const string PostConfigTable = "OS_PostConfig";

        /// <param name="connString">连接字符串</param>
        /// <param name="dbName">账套数据库名, naming the settings' cache; empty takes that of connString</param>
        public OSSetDAL(string connString, string dbName)
            : base(connString, dbName)
        {
        }

        /// <summary>
        /// The order settings share the cache that OSConfigData reads, so a save invalidates it.
        /// </summary>
        protected override IDataCache CreateCache()
        {
            return CacheManager.CreateCache(CacheType.Memcached, CacheProfile, "os", "config");
        }

        /// <summary>
        /// 订单设置, one entry per OSConfigKey name; null when none is stored.
        /// </summary>
        public IHashObject QueryOSSet()
        {
            using (Task db = new Task(ConnString))
            {
                DataTable osConfig = db.ExecuteSQL("SELECT ConfigID, ConfigValue FROM OS_OtherConfig");
                DataTable otConfig = db.ExecuteSQL("SELECT ConfigID, ConfigValue FROM OT_OtherConfig");
                IHashObject row = new HashObject();
                foreach (OSConfigKey key in Enum.GetValues(typeof(OSConfigKey)))
                {
                    EnumDescription field = EnumDescription.GetField(key);
                    if (field == null || field.EnumDisplayText == PostConfigTable)
                    {
                        continue;
                    }
                    DataTable table = Table(field) == "OT_OtherConfig" ? otConfig : osConfig;
                    foreach (DataRow config in table.Rows)
                    {
                        if (Convert.ToInt32(config["ConfigID"]) == field.EnumRank)
                        {
                            row[key.ToString()] = config["ConfigValue"];
                            break;
                        }
                    }
                }
                return row.Count > 0 ? row : null;
            }
        }

        /// <summary>
        /// 订单设置 for OSConfigData's cache; an empty hash when none is stored.
        /// </summary>
        public IHashObject QueryOSSetForCache()
        {
            return QueryOSSet() ?? new HashObject();
        }

        /// <summary>
        /// 是否已有商品上传到网店 (OS_GoodsRelation)
        /// </summary>
        public bool QueryIsHasUploadGoods()
        {
            using (Task db = new Task(ConnString))
            {
                return db.SelectFirstRow("SELECT TOP 1 1 AS Flag FROM OS_GoodsRelation") != null;
            }
        }

        /// <summary>
        /// 店铺的过账设置 (OS_PostConfig row of the shop); an empty hash when the shop has none.
        /// </summary>
        public IHashObject QueryShopPostCfg(long shopID, ref IResultData result)
        {
            using (Task db = new Task(ConnString))
            {
                db.AddParameter("@EShopID", shopID);
                IHashObject row = db.SelectFirstRow("SELECT * FROM OS_PostConfig WHERE EShopID = @EShopID");
                result.IsSuccess = true;
                return row ?? new HashObject();
            }
        }

        /// <summary>
        /// 保存设置: each OSConfigKey name in data is stored in its place (the posting settings in
        /// the row of data's EShopID, made when missing); true/false are stored as 1/0. The order
        /// settings' cache is dropped afterwards.
        /// </summary>
        public void SaveCfg(IHashObject data, ref IResultData result)
        {
            using (Task db = new Task(ConnString))
            {
                long shopID = data.GetValue<long>("EShopID", 0L);
                IResultData saved = SaveTransaction.Run(db, delegate
                {
                    foreach (OSConfigKey key in Enum.GetValues(typeof(OSConfigKey)))
                    {
                        EnumDescription field = EnumDescription.GetField(key);
                        if (field == null || !data.ContainsKey(key.ToString()))
                        {
                            continue;
                        }
                        object value = data[key.ToString()];
                        if (value is bool)
                        {
                            value = (bool)value ? 1 : 0;
                        }
                        db.AddParameter("@Value", value ?? (object)DBNull.Value);
                        if (field.EnumDisplayText == PostConfigTable)
                        {
                            db.AddParameter("@EShopID", shopID);
                            db.ExecuteNonQuerySQL(string.Format(
                                "UPDATE OS_PostConfig SET {0} = @Value WHERE EShopID = @EShopID IF @@ROWCOUNT = 0 INSERT INTO OS_PostConfig(EShopID, {0}) VALUES(@EShopID, @Value)",
                                key));
                        }
                        else
                        {
                            db.AddParameter("@ConfigID", field.EnumRank);
                            db.ExecuteNonQuerySQL(string.Format("UPDATE {0} SET ConfigValue = @Value WHERE ConfigID = @ConfigID", Table(field)));
                        }
                    }
                }, "数据保存失败，请重试！");
                result.IsSuccess = saved.IsSuccess;
                result.ExResult = saved.ExResult;
                result.CustomData = saved.CustomData;
            }
            if (result.IsSuccess)
            {
                CacheHelper.InvalidData();
            }
        }

        /// <summary>
        /// The settings table a key names (only the two config tables are read).
        /// </summary>
        private static string Table(EnumDescription field)
        {
            return field.EnumDisplayText == "OT_OtherConfig" ? "OT_OtherConfig" : "OS_OtherConfig";
        }
    }
}
