using System;
using Galbenia.Web.Script;
using Galbenia.Web.ORM;
using System.Data;

namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// 数据库页面服务基类，提供了数据库操作的支持。
    /// </summary>
    public class DbPageService : PageService
    {
        /// <summary>
        /// 获取数据库助手。
        /// </summary>
        protected Galbenia.Web.Script.DbHelper DbHelper
        {
            get
            {
                return DbHelper.GetContextDbHelper();
            }
        }

        DbSession session;
        /// <summary>
        /// 获取数据库会话。
        /// </summary>
        protected DbSession DbSession
        {
            get
            {
                // Created once per service instance, on first use, with the helper current at that
                // moment.
                if (session == null)
                {
                    session = new DbSession(DbHelper);
                }
                return session;
            }
        }

        /// <summary>
        /// 获取 pagerId 所标识的 IPagerDataSource 数据源。
        /// </summary>
        /// <param name="pagerId">数据源标识。</param>
        /// <returns>数据源。</returns>
        protected IPagerDataSource GetPagerDataSource(string pagerId)
        {
            // pagerId is the PagerId value the page context gave the client, "$" + formId + "$" +
            // name. The pager must have been registered in this same session.
            return Controller.GetPagerInfo(Session, pagerId).DataSource;
        }

        /// <summary>
        /// 获取pagerId对应的PagerInfo缓存的DataTable。
        /// </summary>
        /// <param name="pagerId">数据源标识。</param>
        /// <returns></returns>
        protected DataTable GetDbPagerDataTable(string pagerId)
        {
            // Every cache helper below works on the current request's session, so it only sees
            // pagers registered in that session.
            return DbPagerInfo.GetDbPagerDataTable(Session, pagerId);
        }
        /// <summary>
        /// 将data添加到pagerId对应的PagerInfo缓存的DataTable里的最后一行。
        /// </summary>
        /// <param name="pagerId">数据源标识。</param>
        /// <param name="data">要添加的数据。</param>
        protected void AddRowToPagerDataSourceCache(string pagerId, HashObject data)
        {
            DbPagerInfo.AddRowToPagerDataSourceCache(Session, pagerId, data);
        }
        /// <summary>
        /// 将data添加到pagerId对应的PagerInfo缓存的DataTable里的指定位置。
        /// </summary>
        /// <param name="pagerId">数据源标识。</param>
        /// <param name="data">要添加的数据。</param>
        /// <param name="index">要添加的位置。</param>
        protected void InsertRowToPagerDataSourceCache(string pagerId, HashObject data,int index)
        {
            DbPagerInfo.InsertRowToPagerDataSourceCache(Session, pagerId, data, index);
        }

        /// <summary>
        /// 使用data修改pagerId对应的PagerInfo缓存的DataTable里内容与data中keyField对应的行。
        /// </summary>
        /// <param name="pagerId">数据源标识。</param>
        /// <param name="keyField">要搜索的关键字段。</param>
        /// <param name="data">要修改的的新数据。</param>
        protected void ModifyRowInPagerDataSourceCache(string pagerId, string keyField, HashObject data)
        {
            DbPagerInfo.ModifyRowInPagerDataSourceCache(Session, pagerId, keyField, data);
        }
        /// <summary>
        /// 使用data修改pagerId对应的PagerInfo缓存的DataTable里内容与data中keyFields对应的行。
        /// </summary>
        /// <param name="pagerId">数据源标识。</param>
        /// <param name="keyFields">要搜索的关键字段。</param>
        /// <param name="data">要修改的的新数据。</param>
        protected void ModifyRowInPagerDataSourceCache(string pagerId, string[] keyFields, HashObject data)
        {
            // Overload for composite keys; a row matches on all of keyFields.
            DbPagerInfo.ModifyRowInPagerDataSourceCache(Session, pagerId, keyFields, data);

        }

        /// <summary>
        /// 将pagerId对应的PagerInfo缓存的DataTable里内容与data中keyField、keyValue对应的行的数据元素全部设定为空。
        /// </summary>
        /// <param name="pagerId">数据源标识。</param>
        /// <param name="keyField">要搜索的关键字段。</param>
        /// <param name="keyValue">要搜索的关键值。</param>
        protected void DeleteRowInPagerDataSourceCache(string pagerId, string keyField, IComparable keyValue)
        {
            DbPagerInfo.DeleteRowInPagerDataSourceCache(Session, pagerId, keyField, keyValue);
        }


        /// <summary>
        /// 使得页面缓存失效，强制更新。
        /// </summary>
        /// <param name="pagerId">数据源标识。</param>
        protected void InvalidatePagerDataSourceCache(string pagerId)
        {
            DbPagerInfo.InvalidatePagerDataSourceCache(Session,pagerId);
        }

        /// <summary>
        /// 使页面的从表有数据被更改时缓存失效，强制更新。
        /// </summary>
        /// <param name="pagerId">从表数据源标识。</param>
        /// <param name="keyField">从表参照主表对应的关联字段名。</param>
        /// <param name="keyValue">直接给出关联的主表 关联值</param>
        /// <returns>返回修改条数。</returns>
        protected int InvalidatePagerDataSourceCache(string pagerId,string keyField,IComparable keyValue)
        {
            // Use after detail rows change: only cached rows whose keyField equals keyValue are
            // affected, and the count tells how many.
            return DbPagerInfo.InvalidatePagerDataSourceCache(Session, pagerId, keyField, keyValue);
        }

    }
}
