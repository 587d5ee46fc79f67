/*
 * Static price-name operations, each building a fresh PriceNameDAL from the session's connection
 * string and database name. GetCurrentPrice reads the company's price list into a
 * container-supplied result object. Its overload picks the entry whose PriceID equals a preset.
 * The update, delete and check methods run on a DbHelper the caller passes in.
 */
using Galbenia.Web.Ajax;
using D9.Model;
using StructureMap;
using D9.Interface.BLL;
using D9.Interface.DAL;
using D9.Interface.Model;

namespace D9.BLL
{
    /// <summary>
    /// 价格业务
    /// </summary>
    public class PriceName
    {
        private static object lockDAL = new object();
        /// <summary>
        /// A new DAL on every access, so each call reads the session values current at that moment.
        /// </summary>
        private static D9.DAL.BaseInfo.PriceNameDAL InstallDAL { get { return new D9.DAL.BaseInfo.PriceNameDAL(SessionManager.ConnectionString, SessionManager.DBName); } }
        #region 当前公司的价格
        public static Galbenia.Web.Script.IHashObjectList GetCurrentPrice()
        {
            var resultData = ObjectFactory.GetInstance<IResultData>();
            InstallDAL.GetData(resultData);
            // A failed read yields an empty list, but a successful one whose Data is not a hash
            // list gives null through the as cast.
            if (resultData.IsSuccess)
                return resultData.Data as Galbenia.Web.Script.IHashObjectList;
            return new Galbenia.Web.Script.HashObjectList();
        }

        public static D9.Model.PriceNameModel GetCurrentPrice(PricePreset index)
        {
            foreach (var item in GetCurrentPrice())
            {
                // A row without PriceID counts as 0. With no match an empty PriceNameModel comes
                // back, never null.
                if (item.GetValue<int>("PriceID", 0) == (int)index)
                    return
                        Galbenia.Web.Ajax.JavaScriptSerializer.CreateInstance().ConvertToType<PriceNameModel>(
                            item);
            }
            return new PriceNameModel();
        }
        #endregion


        #region 当前公司的价格
        /// <summary>
        /// 价格名称数据源
        /// </summary>
        public static TypeDbPagerDataSource GetPriceNameSetDataSource()
        {
            TypeDbPagerDataSource source = new TypeDbPagerDataSource(SessionManager.ConnectionString);
            // The DAL is created only when the query fires and runs on the pager's own Dbhelper.
            source.DoQuerying += e => InstallDAL.GetReportDataTable(e.Dbhelper);

            return source;
        }

        /// <summary>
        /// 当前公司的价格
        /// </summary>
        public static Galbenia.Web.Script.IHashObjectList GetSetData()
        {
            return InstallDAL.GetSetData();
        }

        /// <summary>
        /// 更改价格名称【内部事务】
        /// </summary>
        public static bool UpdatePriceName(int priceid, string displayName, Galbenia.Web.Script.DbHelper db)
        {
            return InstallDAL.UpdatePriceName(priceid, displayName, db);
        }

        /// <summary>
        /// 删除价格【内部事务】
        /// </summary>
        public static bool Delete(int priceid, Galbenia.Web.Script.DbHelper db)
        {
            return InstallDAL.Delete(priceid, db);
        }

        public static bool IsDelete(int priceid, Galbenia.Web.Script.DbHelper db)
        {
            return InstallDAL.IsDelete(priceid, db);
        }
        #endregion
    }
}
