/*
 * Shows the price name grid and deletes price entries. Initialize loads the grid from
 * PriceName.GetPriceNameSetDataSource, and GetMenuId fixes the menu ID to 2531. Delete removes a
 * price only after PriceName.IsDelete, run on the same DbHelper, allows it.
 */
using System.Web;
using Galbenia.Web;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using D9.Common;
using System.Data.SqlClient;
using D9.Model.BaseInfo;
using D9.BLL;
using D9.BLL.BaseInfo;

using D9.BLL.SysConfig;
using Galbenia.Task;
using D9.Interface.Model;
using StructureMap;

namespace D9.Base
{
    [NeedLogin]
    public class PriceNameSet : BasePageParent
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["gridDataSource"] = PriceName.GetPriceNameSetDataSource();
        }
        protected override int GetMenuId()
        {
            return 2531;
        }



        [Galbenia.Web.Ajax.WebMethod]
        public IResultData Delete(int priceid)
        {
            IResultData result = ObjectFactory.GetInstance<IResultData>();
            // IDs of zero or less are rejected before any database work.
            if (priceid <= 0)
            {
                result.IsSuccess = false;
                result.CustomData = "当前价格字段异常";
                return result;
            }
            using (DbHelper db = new DbHelper(SessionManager.ConnectionString))
            {
                // The check and the delete share one DbHelper. When IsDelete is false, the price
                // is reported as in use and kept.
                if (PriceName.IsDelete(priceid, db))
                {
                    PriceName.Delete(priceid, db);
                    result.IsSuccess = true;
                    result.CustomData = "删除成功";
                }
                else
                {
                    result.IsSuccess = false;
                    result.CustomData = "当前价格已使用,不允许删除";
                }
            }
            return result;
        }

    }
}
