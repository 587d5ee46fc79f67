/*
 * Serves the order bill summary report on top of ReportParent. It sets the page context: the shop
 * list, a cost permission and the first level of areas. It also supplies the default query plan
 * and a paged source that maps request values to parameters of UP_OS_QueryOrderBillReport. Shops
 * come from the ShopsGet API and areas from bin\Area.xml. When CollectType is 1, the result gets a
 * ShopName column, matched from the shop list by shop ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Web.Script;
using D9.DAL;
using Galbenia.Task;
using MyGJP.SDK.InterfaceHandle;
using MyGJP.SDK.InterfaceEntity;
using Galbenia.Web.Ajax;
using StructureMap;
using D9.Interface.Model;
using D9.BLL.Login;
using D9.BLL;



namespace D9.OSMgt
{
    /// <summary> 
    /// 订单账单报表 
    /// </summary> 
    public class OSOrderBillReport : ReportParent
    {
        /// <summary> 
        /// 初始化页面 
        /// </summary> 
        public override void InitializeContext()
        {
            //获取店铺信息 
            Context["ShopInfo"] = GetShopInfo();

            // Stores the operator's limit for that permission number under CostLimit for the page
            // to read.
            Context["CostLimit"] = OperatorLimit.GetLimit(1131610);

            // Only rows of Area.xml whose parentid is 1, which fill the first area picker.
            Context["AreaInfo"] = BindArea(1);
        }
        /// <summary> 
        /// 获取当前传入页面参数 
        /// </summary> 
        /// <returns></returns> 
        public override IHashObject GetSysPlan()
        {
            HashObject obj = new HashObject();
            #region 属性赋值

            // First day of the current month: on the 17th, AddDays(-17 + 1) steps back 16 days to
            // the 1st.
            obj["BillStartDate"] = DateTime.Now.Date.AddDays(-DateTime.Now.Day + 1);
            obj["BillEndDate"] = DateTime.Now.Date;
            // An empty string sends DataSource down its string branch, giving an empty @ShopID.
            obj["ShopID"] = "";
            //默认为按照门店统计
            obj["CollectType"] = 1;

            // OrderType and OrderSeq are later joined with a space into @OrderStr, so these
            // defaults give "7 2".
            obj["OrderType"] = 7;

            //默认按照下单时间倒序
            obj["OrderSeq"] = 2;
            #endregion
            return obj;
        }

        /// <summary> 
        /// 查询数据 
        /// </summary> 
        /// <param name="conString">数据库连接</param> 
        /// <returns>分页数据源</returns> 
        public override IPagerDataSource DataSource(string conString)
        {
            // The lambda runs for each query, with param holding the page's current values and
            // task carrying the stored procedure parameters.
            return new GridSpPagerSource(pageParams, (param, task) =>
            {
                IResultData result = ObjectFactory.GetInstance<IResultData>();

                task.AddParameter("@PageNo", param.GetValue<int>("PageNo", 1));
                task.AddParameter("@PageSize", param.GetValue<int>("PageSize", 15));
                // Same month-start default as GetSysPlan, passed as a yyyy-MM-dd string.
                task.AddParameter("@BillStartDate", param.GetValue<string>("BillStartDate", (DateTime.Now.Date.AddDays(-DateTime.Now.Day + 1)).ToString("yyyy-MM-dd")));
                task.AddParameter("@BillEndDate", param.GetValue<string>("BillEndDate", (DateTime.Now.Date).ToString("yyyy-MM-dd")));

                string shopids = string.Empty;
                // ShopID arrives either as a single string or, from a multi-select, as an object
                // array; each form is flattened to one string.
                if (((IDictionary<string, object>)param)["ShopID"].GetType() == typeof(string))
                {
                    shopids = ((IDictionary<string, object>)param)["ShopID"].ToString();
                }
                else
                {
                    //将后面跟下拉框的参数值进行赋值
                    object[] shopIDS = ((object[])((IDictionary<string, object>)param)["ShopID"]);
                    // Example: {3} gives "3"; {3,5,8} gives "3,5,8". An empty array matches
                    // neither branch and leaves the string empty.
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
                        // Drops the trailing comma left by the loop.
                        shopids = shopids.Substring(0, shopids.Length - 1);
                    }
                }

                task.AddParameter("@ShopID", shopids);
                task.AddParameter("@BuyerID", param.GetValue<string>("ElyName", ""));
                task.AddParameter("@Province", param.GetValue<string>("ProvinceID", ""));
                task.AddParameter("@City", param.GetValue<string>("CityID", ""));
                task.AddParameter("@District", param.GetValue<string>("StateID", ""));
                // Defaults to 2 when absent, while GetSysPlan seeds 1.
                task.AddParameter("@SumParam", param.GetValue<int>("CollectType", 2));
                task.AddParameter("@OrderStr", param.GetValue<string>("OrderType", "") + " " + param.GetValue<string>("OrderSeq", ""));

                DataTable dt = task.ExecuteProcedure("UP_OS_QueryOrderBillReport");

                // Only the per-shop summary gets names, since that is when rows carry one shop
                // each.
                if (param.GetValue<int>("CollectType", 2) == 1)
                {
                    GetShopName(param, dt);
                }

                result.Data = dt;

                return result;
            });
        }

        /// <summary>
        /// 获取门店名称列
        /// </summary>
        private void GetShopName(IHashObject re, DataTable dt)
        {
            // When ShopID, read as a long, is 0, each row is matched to its own shop. Otherwise
            // the one selected shop's name becomes the column default.
            DataColumn dc = new DataColumn("ShopName", typeof(string));
            IHashObjectList ShopInfoList = GetShopInfo();
            long shopId = re.GetValue<long>("ShopID", (long)0);
            //整合门店名称
            if (shopId == 0)
            {
                dt.Columns.Add(dc);
                foreach (DataRow dr in dt.Rows)
                {
                    foreach (HashObject ho in ShopInfoList)
                    {
                        // Compares as strings; the first match wins. Rows whose shop is not in the
                        // list keep DBNull in ShopName.
                        if (ho["eshopid"].ToString() == dr["ShopID"].ToString())
                        {
                            dr["ShopName"] = ho["fullname"].ToString();
                            break;
                        }
                    }
                }
            }
            else
            {
                string shopname = "";
                foreach (HashObject ho1 in ShopInfoList)
                {
                    if (ho1["eshopid"].ToString() == shopId.ToString())
                    {
                        shopname = ho1["fullname"].ToString();
                        break;
                    }
                }
                // The default is set before the column is added, so rows already in the table
                // receive it.
                dc.DefaultValue = shopname;
                dt.Columns.Add(dc);
            }
        }

        /// <summary> 
        /// INIT 
        /// </summary> 
        /// <param name="task"></param> 
        public override void InitializeQuery(Task task)
        {

        }

        /// <summary> 
        /// 获取菜单ID 
        /// </summary> 
        /// <returns></returns> 
        protected override int GetMenuId()
        {
            // Same menu id as the detail page, so both share one menu entry.
            return 4561;
        }
        /// <summary>
        /// 获取地市全置对应值
        /// </summary>
        /// <returns></returns>
        public DataTable GetArea()
        {
            DataTable Result = new DataTable();
            DataSet ds = new DataSet();
            // Re-reads the XML file on every call, resolved from the app base directory; only the
            // first table is used.
            ds.ReadXml(AppDomain.CurrentDomain.BaseDirectory + "\\bin\\Area.xml");
            Result = ds.Tables[0];
            return Result;
        }
        /// <summary>
        /// 根据parent_id查询出的地区列表
        /// </summary>
        /// <param name="parent_id"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable BindArea(int parent_id)
        {
            DataTable dt = GetArea();
            // Filters rows by parentid and sorts them by id. Clone copies the schema only, and
            // ImportRow then copies each matching row into it.
            DataRow[] dr = dt.Select(string.Format("parentid={0}", parent_id), "id");
            DataTable children = dt.Clone();
            foreach (DataRow t in dr)
            {
                children.ImportRow(t);
            }
            return children;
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
            // A response with exactly two entries returns the empty list without checking code.
            if (shopRes.Count == 2)
            {
                return hoShopList;
            }
            // Only when code is 0 and an eshops array is present; each item must cast to
            // HashObject.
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
