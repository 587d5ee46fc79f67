/*
 * Serves menu records for the current session's database through a cache, and loads them from the
 * database when the cache is empty. Cache handles are kept per database name in a shared
 * dictionary guarded by one lock object. Each handle entry can be dropped by ClearConfigData 300
 * ms after it is created, so the next lookup creates a fresh handle. GetValue calls GetData, which
 * gets the handle from GetCacheHelper and falls back to GetDbData on a miss.
 */
using System;
using System.Collections.Generic;
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.Cache;
using D9.DAL.Menu;

namespace D9.BLL.Extension
{

    public class MenuData
    {

        #region 加载/收回

        /// <summary>
        /// Pairs a cache handle with the time after which ClearConfigData may discard it.
        /// </summary>
        private struct MenuDataItem
        {
            public IDataCache Cache;
            public DateTime ExpTime;
        }

        private static readonly object lockObject = new object();
        /// <summary>
        /// Keyed by SessionManager.DBName; reads and writes of entries happen while holding
        /// lockObject.
        /// </summary>
        private static IDictionary<string, MenuDataItem> ProfileList = new Dictionary<string, MenuData.MenuDataItem>();

        private static void CreateProfileList()
        {
            if (ProfileList == null)
            {
                lock (lockObject)
                {
                    if (ProfileList == null)
                    {
                        ProfileList = new Dictionary<string, MenuDataItem>();
                    }
                }
            }
        }

        #endregion

        public static void ClearConfigData()
        {
            // Returns early without taking the lock when no handles are stored.
            if (ProfileList.Count <= 0)
            {
                return;
            }

            // Keys are collected first and removed after the loop, because removing from a
            // Dictionary while enumerating it throws.
            List<string> removeList = new List<string>();
            lock (lockObject)
            {
                foreach (var pitem in ProfileList)
                {
                    if (pitem.Value.ExpTime <= DateTime.Now)
                    {
                        removeList.Add(pitem.Key);
                    }
                }
                foreach (string s in removeList)
                {
                    ProfileList.Remove(s);
                }
            }

        }

        static MenuData()
        {
            CreateProfileList();
        }

        private static IDataCache GetCacheHelper()
        {
            MenuDataItem item;
            bool found;
            lock (lockObject)
            {
                found = ProfileList.TryGetValue(SessionManager.DBName, out item);
            }
            if (!found)
            {
                lock (lockObject)
                {
                    // The lookup is repeated under the lock so that two threads that both missed
                    // add only one entry, since Add throws on a duplicate key.
                    if (!ProfileList.TryGetValue(SessionManager.DBName, out item))
                    {
                        item = new MenuDataItem();
                        item.Cache = CacheManager.CreateCache(CacheType.Database, SessionManager.DBName, "menu", "data");
                        // An entry created at time T can be removed by ClearConfigData from T plus
                        // 300 ms.
                        item.ExpTime = DateTime.Now.AddMilliseconds(300);
                        ProfileList.Add(SessionManager.DBName, item);
                    }
                }
            }
            return item.Cache;
        }

        private static IHashObjectList GetData()
        {
            IHashObjectList result = GetCacheHelper().GetData<HashObjectList>();
            if (result == null)
            {
                // After the database load the cache is read again; if it still holds nothing, null
                // is returned.
                GetDbData();
                result = GetCacheHelper().GetData<HashObjectList>();
            }
            return result;
        }

        private static void GetDbData()
        {
            using (Galbenia.Task.Task database = new Galbenia.Task.Task(SessionManager.ConnectionString))
            {

                MenuDAL menuDal = new MenuDAL(database);
                ExtBLL.CombineExtMenu(database, menuDal.GetData(SessionManager.GetLoginUser().UserId));

            }
        }

        public static void SetData(object data)
        {
            GetCacheHelper().SetData(data);
        }

        public static object GetValue(object menuID)
        {
            IHashObjectList data = GetData();
            object answer = null;
            // A null id becomes 0, which skips the search and returns null; otherwise
            // Convert.ToInt32 turns, for example, "12" into 12, and the row whose MenuID is 12 is
            // looked up.
            int id = menuID != null ? Convert.ToInt32(menuID) : 0;
            if (data != null && id != 0)
            {
                answer = data.Find("MenuID", id);
            }
            return answer;
        }
    }
}
