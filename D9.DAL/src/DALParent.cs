using System.Data.Common;
using D9.Cache;
using D9.Interface.DAL;
using Galbenia.Task;
using Galbenia.Web.Script;

namespace D9.DAL
{
    /// <summary>
    /// DAL 基类
    /// Db is the task the BLL opened (or the one handed to the constructor); ConnString is the
    /// connection the DAL opens itself; CacheHelper is the cache the subclass picks in
    /// CreateCache.
    /// </summary>
    public abstract class DALParent : IDataContext
    {
        private readonly string connString;
        private readonly string cacheName;
        private IDataCache cacheHelper;

        protected DALParent()
        {
        }

        protected DALParent(Task db)
        {
            Db = db;
        }

        /// <param name="connString">连接字符串</param>
        /// <param name="cacheName">缓存配置名；空时取连接的数据库名</param>
        protected DALParent(string connString, string cacheName)
        {
            this.connString = connString;
            this.cacheName = cacheName;
        }

        /// <summary>
        /// 数据库操作
        /// </summary>
        public Task Db { get; set; }

        /// <summary>
        /// The helper a BLL hands over through the interface; it is always a Task there.
        /// </summary>
        DbHelper IDataContext.Db
        {
            get { return Db; }
            set { Db = (Task)value; }
        }

        /// <summary>
        /// The connection string given to the constructor, else that of Db.
        /// </summary>
        protected string ConnString
        {
            get
            {
                if (!string.IsNullOrEmpty(connString))
                {
                    return connString;
                }
                return Db != null ? Db.ConnectionString : null;
            }
        }

        /// <summary>
        /// The cache name given to the constructor, else the database of ConnString, so that
        /// every account database has its own cached values.
        /// </summary>
        protected string CacheProfile
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(cacheName))
                {
                    return cacheName;
                }
                return DatabaseOf(ConnString);
            }
        }

        /// <summary>
        /// 缓存对象, made by CreateCache on first use.
        /// </summary>
        protected IDataCache CacheHelper
        {
            get
            {
                if (cacheHelper == null)
                {
                    cacheHelper = CreateCache();
                }
                return cacheHelper;
            }
        }

        /// <summary>
        /// 创建缓存对象: by default a memory cache of this DAL class for CacheProfile.
        /// </summary>
        protected virtual IDataCache CreateCache()
        {
            return CacheManager.CreateCache(CacheType.Http2, CacheProfile, GetType().FullName, string.Empty);
        }

        private static string DatabaseOf(string connectionString)
        {
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                return string.Empty;
            }
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            object database;
            if (builder.TryGetValue("Initial Catalog", out database) || builder.TryGetValue("Database", out database))
            {
                return System.Convert.ToString(database);
            }
            return string.Empty;
        }
    }
}
