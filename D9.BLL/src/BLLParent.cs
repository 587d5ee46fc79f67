/*
 * Base for business classes tied to one data-context type and one model type, both created lazily
 * on first read. CreateDAL decides the data context; by default it is built only when the concrete
 * business class carries the AutoCreateDAL marker. CreateDbHelper builds a Task from the
 * connection string and points the data context's Db at it. It then runs the callback and disposes
 * the Task, so data-context calls belong inside the callback.
 */
using System;
using Galbenia.Task;
using Galbenia.Web;
using Galbenia.Web.Script;
using System.Web;
using D9.Interface.BLL;
using D9.Interface.DAL;
using System.Data.SqlClient;
using Galbenia.Web.Ajax;
using D9.Model;
using StructureMap.Configuration.DSL;
using StructureMap;
using D9.Interface;
using D9.Interface.Model;

namespace D9.BLL
{
    [Serializable]
    public abstract class BLLParent<Tdal, Tmodel> : IBLL
         where Tdal : IDataContext
         where Tmodel : IModel
    {

        #region 构造

        private Tdal _dal = default(Tdal);
        private Tmodel _model = default(Tmodel);
        private string _connectionString = "";

        /// <summary>
        /// DAL
        /// </summary>
        public Tdal DAL
        {
            get
            {
                // With the default CreateDAL this stays null when the marker is absent, so the
                // factory runs again on every read.
                if (_dal == null)
                    _dal = CreateDAL();
                return _dal;
            }
            protected set { _dal = value; }
        }

        public Tmodel Model
        {
            get
            {
                // The IsClass check skips value types and interfaces, which Activator cannot or
                // need not build here.
                if (_model == null && typeof(Tmodel).IsClass)
                    _model = Activator.CreateInstance<Tmodel>();

                return _model;
            }
            protected set { _model = value; }
        }

        internal virtual string ConnectionString
        {
            get
            {
                // A blank value here falls back to the session's connection string, read again on
                // each access.
                if (string.IsNullOrWhiteSpace(_connectionString))
                    return SessionManager.ConnectionString;
                return _connectionString;
            }
            set { _connectionString = value; }
        }

        #endregion


        #region 虚方法

        protected virtual Tdal CreateDAL()
        {
            return AutoCreateDALAttribute.CreateInstall<Tdal>(this.GetType());
        }


        /// <summary>
        /// 数据库操作
        /// </summary>
        public virtual void CreateDbHelper(deleteEvent fun)
        {
            using (Task dbhelper = new Task(ConnectionString))
            {
                // Db is assigned before fun runs so DAL calls inside the callback use this Task.
                if (DAL != null && DAL.GetType().IsClass)
                    DAL.Db = dbhelper;

                //执行方法
                fun.Invoke(dbhelper);
            }
        }
        /// <summary>
        /// 数据库操作，返回 fun 的结果（DAL 同样指向这次的连接）
        /// </summary>
        public T CreateDbHelper<T>(Func<T> fun)
        {
            T result = default(T);
            CreateDbHelper(db => { result = fun(); });
            return result;
        }

        #endregion

    }
}
