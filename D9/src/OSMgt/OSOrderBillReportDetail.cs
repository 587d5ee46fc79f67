/*
 * Serves the order bill detail report, reusing the summary's parameter mapping against
 * UP_OS_QueryOrderBillReportDetail. Initialize copies the incoming CollectType into Context as
 * SumParam. The query is paired with a delegate that checks for a ClickFlag key. With CollectType
 * 1, shop names are filled from OSMgtParent's shop list. The page context instead uses this
 * class's own ShopsGet call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Galbenia.Web.Script;
using MyGJP.SDK.InterfaceHandle;
using MyGJP.SDK.InterfaceEntity;
using Galbenia.Web.Ajax;
using StructureMap;
using Galbenia.Task;
using D9.Interface.Model;
using D9.BLL.Login;
using D9.DAL;
using D9.BLL;
namespace D9.OSMgt
{
    /// <summary> 
    /// 订单账单报表明细 
    /// </summary> 
    public class OSOrderBillReportDetail : ReportParent
    {
        /// <summary> 
        /// 加载数据 
        /// </summary> 
        public override void Initialize()
        {
            // The base runs first, then SumParam is set from the page parameters.
            base.Initialize();
            Context["SumParam"] = pageParams["CollectType"];
        }

        public override IPagerDataSource DataSource(string conString)
        {
            return new GridSpPagerSource(pageParams, (param, task) =>
            {
                // Returns true only when the parameters contain a ClickFlag key; GridSpPagerSource
                // receives it alongside the query delegate.
                return ((IDictionary<string, object>)param).ContainsKey("ClickFlag");

            }, (param, task) =>
            {
                IResultData result = ObjectFactory.GetInstance<IResultData>();

                task.AddParameter("@PageNo", param.GetValue<int>("PageNo", 1));
                task.AddParameter("@PageSize", param.GetValue<int>("PageSize", 15));
                task.AddParameter("@BillStartDate", param.GetValue<string>("BillStartDate", (DateTime.Now.Date.AddDays(-DateTime.Now.Day + 1)).ToString("yyyy-MM-dd")));
                task.AddParameter("@BillEndDate", param.GetValue<string>("BillEndDate", (DateTime.Now.Date).ToString("yyyy-MM-dd")));

                string shopids = string.Empty;
                if (((IDictionary<string, object>)param)["ShopID"].GetType() == typeof(string))
                {
                    shopids = ((IDictionary<string, object>)param)["ShopID"].ToString();
                }
                else
                {
                    //将后面跟下拉框的参数值进行赋值
                    object[] shopIDS = ((object[])((IDictionary<string, object>)param)["ShopID"]);
                    // Same flattening as the summary: {3,5,8} gives "3,5,8", and an empty array
                    // leaves the string empty.
                    if (shopIDS.Length == 1)
                    {
                        shopids = shopIDS[0].ToString();
                    }
                    else if (shopIDS.Length >= 1)
                    {
                        for (int i = 0; i < shopIDS.Length; i++)
                        {
                            shopids = shopids + shopIDS[i].ToString() + ",";
                        }
                        shopids = shopids.Substring(0, shopids.Length - 1);
                    }
                }

                task.AddParameter("@ShopID", shopids);
                task.AddParameter("@BuyerID", param.GetValue<string>("ElyName", ""));
                task.AddParameter("@Province", param.GetValue<string>("ProvinceID", ""));
                task.AddParameter("@City", param.GetValue<string>("CityID", ""));
                task.AddParameter("@District", param.GetValue<string>("StateID", ""));
                task.AddParameter("@SumParam", param.GetValue<int>("CollectType", 2));
                task.AddParameter("@OrderStr", param.GetValue<string>("OrderType", "") + " " + param.GetValue<string>("OrderSeq", ""));

                // Same parameters as the summary report, passed to the detail procedure.
                DataTable dt = task.ExecuteProcedure("UP_OS_QueryOrderBillReportDetail");
                if (param.GetValue<int>("CollectType", 2) == 1)
                {
                    // The column is added before matching, so unmatched rows keep DBNull.
                    dt.Columns.Add("ShopName", Type.GetType("System.String"));
                    IHashObjectList soList = new OSMgtParent().GetShopInfo();
                    // Every shop is compared against every row with no break. If two shops share
                    // an eshopid, the later one's name is the one kept.
                    for (int j = 0; j < soList.Count; j++)
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            if (soList[j]["eshopid"].ToString() == dr["ShopID"].ToString())
                            {
                                dr["ShopName"] = soList[j]["fullname"].ToString();
                            }
                        }
                    }
                }
                result.Data = dt;

                return result;
            });
        }
        /// <summary> 
        /// 初始化页面 
        /// </summary> 
        public override void InitializeContext()
        {
            //获取店铺信息 
            Context["ShopInfo"] = GetShopInfo();
        }


        /// <summary> 
        /// 获取菜单ID 
        /// </summary> 
        /// <returns></returns> 
        protected override int GetMenuId()
        {
            return 4561;
        }

        /// <summary> 
        /// INIT 
        /// </summary> 
        /// <param name="task"></param> 
        public override void InitializeQuery(Task task)
        {

        }


        /// <summary>
        /// Returns an empty plan, so no defaults are seeded and all values come from the incoming
        /// page parameters.
        /// </summary>
        public override IHashObject GetSysPlan()
        {
            return new HashObject();
        }

        #region 从电子零售对接借用代码

        /// <summary>
        /// 获取门店信息
        /// </summary>
        public IHashObjectList GetShopInfo()
        {
            ShopsGetEntity shopEntity = new ShopsGetEntity();
            var shopFac = new ShopsGet();
            var shopRes = shopFac.CallAPI(shopEntity);

            IHashObjectList hoShopList = new HashObjectList();
            // Same rule as the summary page: a two-entry response yields an empty list.
            if (shopRes.Count == 2)
            {
                return hoShopList;
            }
            if (shopRes.GetValue<int>("code") == 0)
            {
                if (shopRes.ContainsKey("eshops"))
                {
                    ArrayList eshops = shopRes.GetValue<ArrayList>("eshops");
                    foreach (var item in eshops)
                    {
                        hoShopList.Add((HashObject)item);
                    }
                }
            }
            return hoShopList;
        }

        #endregion
    }
}
