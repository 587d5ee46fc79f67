/*
 * Stores and reads per-user, per-element field layouts, a design string and a popup string, in
 * OT_PanelConfig, keeping a single PanelConfigCache in the cache. SaveData replaces the table row
 * inside a transaction and then puts the saved values into the cache. LoadData returns the cached
 * values when they belong to the same user and element; otherwise it reads the row through
 * GetConfigDbData and caches that. CreateCache picks the cache type from application settings.
 */
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.Cache;
using D9.Interface.Model;

namespace D9.DAL.GridConfig
{
    public class PanelConfigDAL : DALParent
    {
        public PanelConfigDAL(string connString,
            string cacheProfile)
            : base(connString,
                cacheProfile)
        {
        }

        /// <summary>
        /// 保存自定义字段设置
        /// </summary>
        /// <param name="elementid">样式名称</param>
        /// <param name="etypeid">用户编号ID</param>
        /// <param name="data">自定义字段值</param>
        public void SaveData(string elementid,
            int etypeid,
            object data)
        {
            // A null data gives empty design and popup strings; a non-null object that is not a
            // HashObject throws InvalidCastException here, before the try.
            var hso = (HashObject)data;
            var design = hso == null ? "" : hso.GetValue("design",
                "");
            var popup = hso == null ? "" : hso.GetValue("popup",
                "");

            try
            {

                // 将自定义字段设置保存到数据库中
                var sql = "\r\n                               DELETE FROM OT_PanelConfig WHERE ElyID=@ElyID AND ElementID =@ElementID\r\n\r\n                               INSERT INTO dbo.OT_PanelConfig\r\n                                       ( ElyID ,\r\n                                         ElementID ,\r\n                                         PopUpFields ,\r\n                                         DesignFields\r\n                                       )\r\n                               VALUES  ( @ElyID ,\r\n                                         @ElementID ,\r\n                                         @PopUpFields ,\r\n                                         @DesignFields\r\n                                       )";
                using(var db = new Task(ConnString))
                {
                    try
                    {
                        // DELETE then INSERT in one transaction replaces the row for this ElyID
                        // and ElementID, so a repeat save leaves one row, and a failure rolls back
                        // to the old row rather than none.
                        db.BeginTransaction();

                        db.AddParameter("ElyID",
                            etypeid);
                        db.AddParameter("ElementID",
                            elementid);
                        db.AddParameter("PopUpFields",
                            popup);
                        db.AddParameter("DesignFields",
                            design);

                        db.ExecuteNonQuerySQL(sql);

                        db.CommitTransaction();
                    }
                    catch
                    {
                        // The error is swallowed after the rollback, so callers see no exception
                        // and the finally block below still runs.
                        db.RollbackTransaction();
                    }
                }
            }
            catch
            {
                // ignored
            }
            finally
            {
                // 最后需要更新一下缓存
                var pcc = new PanelConfigCache
                {
                    UserID = etypeid,
                    ElementID = elementid,
                    DesignFields = design,
                    PopUpFields = popup
                };
                // Because this runs in finally, the cache gets the new values even when the
                // database write rolled back or failed. InvalidData is called first, then SetData
                // stores the PanelConfigCache built from this call's arguments.
                CacheHelper.InvalidData();
                CacheHelper.SetData(pcc);
            }
        }

        /// <summary>
        /// 加载自定义字段设置
        /// </summary>
        /// <param name="elementid">样式名称</param>
        /// <param name="etypeid">用户编号ID</param>
        public HashObject LoadData(string elementid,
            int etypeid)
        {
            // The cache holds a single PanelConfigCache with no key. A hit is used only when its
            // UserID and ElementID match the arguments.
            var pcc = CacheHelper.GetData<PanelConfigCache>();
            if (pcc != null && (pcc.UserID != etypeid || pcc.ElementID != elementid))
            {
                pcc = null;
            }

            if (pcc == null)
            {
                // GetConfigDbData never returns null. With no matching row it returns a model
                // whose DesignFields and PopUpFields are still null, and that pair is cached and
                // returned.
                var panelConfigDbData = GetConfigDbData(elementid,
                    etypeid);
                if (panelConfigDbData != null)
                {
                    pcc = new PanelConfigCache
                    {
                        ElementID = elementid,
                        DesignFields = panelConfigDbData.DesignFields,
                        PopUpFields = panelConfigDbData.PopUpFields,
                        UserID = etypeid
                    };
                    // 缓存一份便于以后获取，防止每次都从数据库中获取。
                    CacheHelper.SetData(pcc);
                }
            }

            // pcc is non-null on every path here, since a miss is always filled from
            // GetConfigDbData.
            return new HashObject
            {
                ["design"] = pcc.DesignFields,
                ["popup"] = pcc.PopUpFields
            };
        }

        private OT_PanelConfigModel GetConfigDbData(string elementid,
            int etypeid)
        {
            var model = new OT_PanelConfigModel();
            IHashObject hashObject = new HashObject();

            using(var db = new Task(ConnString))
            {
                var sql =
                    "    SELECT ElyID , ElementID , PopUpFields , DesignFields FROM dbo.OT_PanelConfig  WHERE ElyID=@EtypeID AND ElementID =@ElementID";
                db.AddParameter("@EtypeID",
                    etypeid);
                db.AddParameter("@ElementID",
                    elementid);

                hashObject = db.SelectFirstRow(sql);
            }

            // With no row, the empty model goes back with ElyID 0 and null strings; otherwise each
            // column is read with a default of 0 or an empty string.
            if(hashObject == null)
            {
                return model;
            }

            model.ElyID = hashObject.GetValue("ElyID",
                0);
            model.ElementID = hashObject.GetValue("ElementID",
                "");
            model.DesignFields = hashObject.GetValue("DesignFields",
                "");
            model.PopUpFields = hashObject.GetValue("PopUpFields",
                "");

            return model;
        }

        protected override IDataCache CreateCache()
        {
            // 用户自定义设计样式缓存配置可以修改
            var nCacheType = Galbenia.Configuration.AppSettings.GetInt("Grid.CustomConfig.CacheName",
                (int)CacheType.EmptyCache);
            var config = (CacheType)nCacheType;
            // A setting equal to EmptyCache, which is also the default passed to GetInt, keeps the
            // base cache. Any other value is cast to CacheType and built by CacheManager with this
            // DAL's CacheProfile.
            if(config == CacheType.EmptyCache)
            {
                return base.CreateCache();
            }

            return CacheManager.CreateCache(config,
                CacheProfile,
                "",
                "");
        }
    }
}
