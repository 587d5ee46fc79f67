/*
 * Backs the online-store settings page. Initialize loads the stored settings and splits the upload
 * flag out of them. It also publishes the store dropdown, the property option, the sync-stock
 * warehouse grid and two on/off flags into the page context. The web methods pass straight through
 * to OSSetBLL for per-store configuration and saving. The account-type and unit-type lookups go to
 * BillParentBLL.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Script;
using Galbenia.Web;
using D9.BLL.Bill;
using D9.Interface.Model;
using D9.BLL;
using D9.BLL.SysSet;
using D9.Model;
using Galbenia.Web.Ajax;
using StructureMap;
using D9.BLL.OSMgt;
using MyGJP.SDK.InterfaceEntity;
using MyGJP.SDK.InterfaceHandle;
namespace D9.OSMgt
{
     [NeedLogin]
    public class OSSet : OSMgtParent
    {
        private OSSetBLL m_OSSetBLL = new OSSetBLL();
        BillParentBLL bll = new BillParentBLL();
        public override void Initialize()
        {
            base.Initialize();
            IHashObject info = (IHashObject)m_OSSetBLL.QueryOSSet().Data;
            // The upload flag gets its own context entry and is removed from the settings map
            // before that map is exposed as "info".
            this.Context["IsHasUpload"] = info["IsHasUpload"];
            info.Remove("IsHasUpload");
            this.Context["info"] = info;
            this.Context["EShopList"] = QueryEShopList();
            this.Context["IsHasProperty"] = ConfigData.GeteValue(ConfigKey.PropertyM, null);
            this.Context["dataSource"] = QuerySyncStockWhs();
            // The sync-stock section is shown only when the current database name equals
            // EShopZT.DBName, which is the same check the warehouse query makes.
            this.Context["IsShowSyncStock"] = SessionManager.DBName == EShopZT.DBName;
            // Convert.ToInt32 turns a null value into 0, so a missing setting reads as off. Only
            // the value 1 turns the option on.
            this.Context["IsOpenReg"] = Convert.ToInt32(info["RegUpdateStock"]) == 1;
            this.Context["IsSyncBill"] = Convert.ToInt32(info["AutoSyncBill"]) == 1;
        }


        /// <summary>
        /// 查询店铺数据
        /// </summary>
        private IHashObject QueryEShopList()
        {
            IHashObject param = new HashObject();
            param["SourceName"] = "eshops";
            param["KeyName"] = "eshopid";
            param["ValueName"] = "fullname";
            // Builds the dropdown from the "eshops" source, using eshopid as the key and fullname
            // as the text shown.
            return this.GetDropDownData(param, "GetShop");
        }

        /// <summary>
        /// 查询店铺详细配置
        /// </summary>
        /// <param name="ShopID">店铺ID</param>
        [WebMethod]
        public IResultData QueryShopPostCfg(long ShopID)
        {
            return m_OSSetBLL.QueryShopPostCfg(ShopID);
        }

        /// <summary>
        /// 保存配置信息
        /// </summary>
        /// <param name="data">配置信息</param>
        [WebMethod]
        public IResultData SaveCfg(IHashObject data)
        {
            return m_OSSetBLL.SaveCfg(data);
        }

        /// <summary>
        /// Hands the page parameters to BillParentBLL and returns its result unchanged. ExactBtype
        /// below does the same for business units.
        /// </summary>
        [WebMethod]
        [NeedSyncProxy]
        public IHashObject ExactAtype(IHashObject pageParam)
        {
            return bll.ExactAtype(pageParam);
        }

        [WebMethod]
        [NeedSyncProxy]
        public IHashObject ExactBtype(IHashObject pageParam)
        {
            return bll.ExactBtype(pageParam);
        }
        /// <summary>
        /// 同步库存仓查询
        /// </summary>
        /// <returns></returns>
        IPagerDataSource QuerySyncStockWhs()
        {
            // The first callback always returns true. Paging values fall back to page 1 and size
            // 15.
            return new GridSpPagerSource(this.pageParams, (queryParam, task) => { return true; }, (queryParam, task) =>
            {
                IResultData result = ObjectFactory.GetInstance<IResultData>();
                // For any other database the procedure is skipped, and an empty result with no
                // Data is returned.
                if (SessionManager.DBName == EShopZT.DBName)
                {
                    task.AddParameter("@PageNo", queryParam.GetValue<int>("PageNo", 1));
                    task.AddParameter("@PageSize", queryParam.GetValue<int>("PageSize", 15));
                    task.AddParameter("@OperatorID", SessionManager.UserID);
                    result.Data = task.ExecuteProcedure("UP_OS_QuerySyncStockWhs");
                }

                return result;
            });
        }
    }
}
