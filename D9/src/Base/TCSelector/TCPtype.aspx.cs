/*
 * Backs the main product picker dialog and its paged grid. Initialize fills missing page
 * parameters with defaults and publishes flags, search options, a category tree, custom column
 * settings and last-price switches to Context. It then passes the parameters to
 * TCPtypePagerSource. That source calls UP_BD_TCPtypeList per page and adds units, recent price
 * data, default warehouse data and stock to the rows, depending on the flags, bill type and
 * configuration. When the picker is opened from a bill without a search, the first query jumps to
 * the page and tree node the user last selected; later queries follow the grid's requested rows.
 */
using System.Collections.Generic;
using System.Data;
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.BaseInfo;
using D9.BLL.BaseInfo.TCSelector;
using D9.BLL.Login;
using D9.BLL.SysSet;
using D9.Interface.BLL;
using D9.Model;
using D9.Model.BaseInfo;
using System;
using System.Linq;

namespace D9.Base.TCSelector
{
    public class TCPtype : BasePageParent
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["DefaultHeight"] = 400;
            Context["DefaultWidth"] = 1000;

            if (pageParams == null)
            {
                pageParams = new HashObject();
            }

            // DefaultParam runs before the reads below, so every key they read has a value.
            pageParams = DefaultParam(pageParams);
            Context["showSelect"] = pageParams["showSelect"].ToString() == "1" ? true : false;
            // Stock defaults to the boolean false, whose text "False" is not "1", so isStock stays
            // off unless the caller passed 1.
            Context["isStock"] = pageParams["Stock"].ToString() == "1" ? true : false;
            Context["IsBtypeNo"] = pageParams.GetValue<bool>("IsBtypeNo");
            Context["BTypeID"] = pageParams.GetValue<int>("BTypeID");
            // The search-field list gains the partner product code option only when IsBtypeNo is
            // true.
            Context["QueryList"] = GetQueryList(pageParams.GetValue<bool>("IsBtypeNo"));
            Context["Search"] = pageParams.GetValue<string>("SearchStr");
            Context["SelectValue"] = pageParams.GetValue<int>("QueryType");

            Context["dataTableTree"] = BaseManager.CreateInstall<TreeNodeManageModel>(BaseInfoType.TreeNodeManage).QueryData<object>("P").CustomData;
            CustomSettings();
            Context["gridData"] = new TCPtypePagerSource(pageParams);

            bool GoodsShowLastInfo = false;
            bool GoodsShowLastInfoMoney = false;

            // BillType is matched by its position in a comma list, so the default "-1" falls in
            // neither list and both last-info flags stay false. For this first list, showing the
            // money also requires the OperatorLimit check to pass.
            if ("100,101,102".IndexOf(pageParams.GetValue<string>("BillType").ToString()) >= 0)
            {
                GoodsShowLastInfo = ConfigData.GeteValue<bool>(ConfigKey.销售单上常用标准进货单价, false);
                GoodsShowLastInfoMoney = GoodsShowLastInfo && OperatorLimit.GetLimit(1131610);
            }
            // For these bill types the money flag simply copies the info flag, with no extra limit
            // check.
            if ("200,201,202".IndexOf(pageParams.GetValue<string>("BillType").ToString()) >= 0)
            {
                GoodsShowLastInfo = ConfigData.GeteValue<bool>(ConfigKey.进货单上常用最近一次进货单);
                GoodsShowLastInfoMoney = GoodsShowLastInfo;
            }
            Context["GoodsShowLastInfo"] = GoodsShowLastInfo;
            Context["GoodsShowLastInfoMoney"] = GoodsShowLastInfoMoney;
            Context["UsePtypeQueryHidden"] = !ConfigData.GeteValue<bool>(ConfigKey.使用商品检索模式隐藏商品基本信息);//配置打开为0，对应没被选中，为false：所以要取反
            Context["UsePtypeQueryShow"] = ConfigData.GeteValue<bool>(ConfigKey.使用商品检索模式隐藏商品基本信息);
            // The hint names every searchable field only when the retrieval-mode setting is on;
            // otherwise it names just code and name.
            Context["hintInfo"] = ConfigData.GeteValue<bool>(ConfigKey.使用商品检索模式隐藏商品基本信息) ? "支持编号、名称、简名、品牌、拼音码、规格、型号、产地、往来单位商品编号查询" : "支持编号、名称查询";
        }

        /// <summary>
        /// Publishes the name and visibility of custom items 1 to 5 as CustName1..5 and
        /// ShowCustomItem1..5. Single requires exactly one row per CustItemID, so a missing or
        /// duplicated ID throws.
        /// </summary>
        private void CustomSettings()
        {
            System.Data.DataTable customData = new DataTable();
            BillUtils BillUtils = new BillUtils();
            var dt = BillUtils.GetGoodsCustomItem();

            for (int i = 1; i <= 5; i++)
            {
                IHashObject dr = new HashObject();
                dr = dt.Single<IHashObject>(r => Convert.ToInt32(r["CustItemID"]) == i);
                Context["CustName" + i.ToString()] = dr["CustItemName"];
                Context["ShowCustomItem" + i.ToString()] = dr["IsShow"];
            }
        }

        [WebMethod]
        public IList<CustomNode> GetChildData(long typeid)
        {
            HashObject t_params = new HashObject();
            t_params["typeid"] = typeid;
            t_params["basetype"] = "P";
            return (IList<CustomNode>)BaseManager.CreateInstall<TreeNodeManageModel>(BaseInfoType.TreeNodeManage).
                            QueryTypeChildData(t_params).Data;
        }

        protected override int GetMenuId()
        {
            return 2507;
        }

        /// <summary>
        /// Produces comma-separated "value=label" pairs. With isBtype set, the 99 entry is placed
        /// first, giving "99=...,1=...,2=...".
        /// </summary>
        private string GetQueryList(bool isBtype)
        {
            string queryStr = "1=商品编号,2=商品名称,3=简名,4=品牌,5=拼音码,6=规格,7=型号,8=产地";
            if (isBtype)
            {
                queryStr = "99=往来商品编号," + queryStr;
            }
            return queryStr;
        }

        /// <summary>
        /// 设置默认值
        /// </summary>
        private HashObject DefaultParam(HashObject queryParams)
        {
            if (!queryParams.ContainsKey("showSelect"))
            {
                queryParams["showSelect"] = 0;
            }

            if (!queryParams.ContainsKey("IsBtypeNo"))
            {
                queryParams["IsBtypeNo"] = false;
            }

            if (!queryParams.ContainsKey("BTypeID"))
            {
                queryParams["BTypeID"] = 0;
            }

            if (!queryParams.ContainsKey("Stock"))
            {
                queryParams["Stock"] = false;
            }

            if (!queryParams.ContainsKey("Unit"))
            {
                queryParams["Unit"] = false;
            }

            if (!queryParams.ContainsKey("PriceTrack"))
            {
                queryParams["PriceTrack"] = false;
            }

            if (!queryParams.ContainsKey("WhsID"))
            {
                queryParams["WhsID"] = 0;
            }

            if (!queryParams.ContainsKey("QueryType"))
            {
                queryParams["QueryType"] = 1;
            }

            if (!queryParams.ContainsKey("SearchStr"))
            {
                queryParams["SearchStr"] = "";
            }

            if (!queryParams.ContainsKey("showStopped"))
            {
                queryParams["showStopped"] = false;
            }

            if (!queryParams.ContainsKey("IsOS"))
            {
                queryParams["IsOS"] = false;
            }

            if (!queryParams.ContainsKey("BillType"))
            {
                queryParams["BillType"] = "-1";
            }
            return queryParams;
        }

        [WebMethod]
        public IHashObject GetLastSelectPage(int pageSize)
        {
            return new TCPtypeBLL().GetLastSelectPage(SessionManager.GetLoginUser().UserId, pageSize);
        }
    }

    [Serializable]
    public class TCPtypePagerSource : SpPagerDataSource
    {
        /// <summary>
        /// Last page fetched by DoQuery, kept so DoSum can read its row count.
        /// </summary>
        System.Data.DataTable table;
        /// <summary>
        /// Stays true until the jump to the remembered page has been made, so that jump happens at
        /// most once per source instance.
        /// </summary>
        bool Islocation = true;
        public TCPtypePagerSource(HashObject param)
            : base(SessionManager.ConnectionString)
        {
            // Caller values are copied, then ParID, paging, ExactSearchStr and OperatorID are
            // overwritten without condition.
            param.CopyTo(queryParams);
            queryParams["ParID"] = 1;
            queryParams["PageNo"] = 1;
            queryParams["PageSize"] = 15;
            queryParams["ExactSearchStr"] = "";
            queryParams["OperatorID"] = SessionManager.GetLoginUser().UserId;
        }

        protected override System.Data.DataTable DoQuery(Galbenia.Web.Script.DbHelper dbHelper, int first, int count)
        {
            dbHelper.FieldNameToLower = false;
            bool IsBill = queryParams.GetValue<bool>("IsBill", false);//是否单据引用

            // A null result from the lookup is treated as an empty record, which rules out the
            // jump below.
            Galbenia.Web.Script.IHashObject lastSelectPage = GetLastSelectPage(count);
            if (lastSelectPage == null)
            {
                lastSelectPage = new HashObject();
            }

            // All four conditions must hold for the jump. The picker was opened from a bill, no
            // jump has happened yet, both search strings are empty and a remembered page exists.
            // The remembered PageNo falls back to 1 when absent.
            if (IsBill && Islocation && IsNotSearch(queryParams) && lastSelectPage.Count != 0)
            {
                queryParams["PageNo"] = lastSelectPage.GetValue<int>("PageNo", 1);
                queryParams["ParID"] = GetLastSelectParID();
                Islocation = false;
            }
            else
            {
                // Otherwise the page follows the grid's first row; for example, first 15 with
                // count 15 gives ceil(16/15) = 2.
                int pageNo = (int)Math.Ceiling((decimal)(first + 1) / count);
                queryParams["PageNo"] = pageNo;
            }
            queryParams["PageSize"] = count;

            //只有销售类单据、采购类单据打开了查询商品是否为服务商品配置，查询的时候才要区分出商品和服务
            string BillType = queryParams.GetValue<int>("BillType").ToString();
            // IsService is 1 only for the listed sales and purchase bill types; the default -1 is
            // not found, which gives 0.
            queryParams["IsService"] = "100,101,102,200,201,202".IndexOf(BillType) < 0 ? 0 : 1;
            queryParams["ShowType"] = 1;
            queryParams["BillType"] = BillType;
            // ShowType takes showlastinfogoods, or 0 when that key is absent.
            queryParams["ShowType"] = queryParams.GetValue<int>("showlastinfogoods", 0);
            table = GetData(dbHelper, queryParams);
            return table;
        }

        protected override IHashObject DoSum(DbHelper dbHelper, out int itemCount)
        {
            itemCount = 0;
            if (table != null && table.Rows.Count > 0)
            {
                itemCount = Convert.ToInt32(table.Rows[0]["rowcount"]);
            }
            return new HashObject();
        }

        private System.Data.DataTable GetData(DbHelper Db, IHashObject param)
        {
            System.Data.DataTable dt = new DataTable();
            dt = Db.ExecuteProcedure("UP_BD_TCPtypeList", param);
            // Rows are enriched only when the procedure returned any; an empty table is returned
            // as it is.
            if (dt.Rows.Count > 0)
            {
                // An absent or empty BTypeID is treated as 0.
                int btypeID = (!param.ContainsKey("BTypeID") || param["BTypeID"].ToString() == "") ? 0 : param.GetValue<int>("BTypeID");
                bool priceTrack = param.GetValue<bool>("PriceTrack");
                bool disTrack = param.GetValue<bool>("DisTrack");
                int operatorID = param.GetValue<int>("OperatorID");
                string BillType = param.GetValue<int>("BillType").ToString();
                // ShowTrackInfoType groups bill types: 1 for the first list, 2 for the second, 3
                // for the 301 to 310 list, and 0 otherwise. The lists are checked in order, and a
                // later match replaces an earlier one.
                int ShowTrackInfoType = 0;
                if ("100,101,102,507".IndexOf(BillType) >= 0)
                {
                    ShowTrackInfoType = 1;
                }
                if ("200,201,202,508".IndexOf(BillType) >= 0)
                {
                    ShowTrackInfoType = 2;
                }
                if ("301,302,303,304,305,306,307,308,309,310".IndexOf(BillType) >= 0)
                {
                    ShowTrackInfoType = 3;
                }
                // Unit details are added only when the Unit flag is set, using the partner,
                // tracking and operator values read above.
                dt = param.GetValue<bool>("Unit") ? new TCPtypeBLL().AddUnit(dt, btypeID, priceTrack, disTrack, operatorID, ShowTrackInfoType) : dt;

                // Last-price data is added only when one of the two tracking settings is on and
                // the bill type is in group 1 or 2; the two discount display settings are passed
                // through.
                if (ConfigData.GeteValue<bool>(ConfigKey.销售单上常用标准进货单价) || ConfigData.GeteValue<bool>(ConfigKey.进货单上常用最近一次进货单))
                {
                    if (ShowTrackInfoType == 1 || ShowTrackInfoType == 2)
                    {
                        bool showdiscount = ConfigData.GeteValue<bool>(ConfigKey.报价单上是否显示折扣率);
                        bool showdisrange = ConfigData.GeteValue<bool>(ConfigKey.进货报价单上显示商品折扣);
                        dt = new TCPtypeBLL().AddlastInfo(dt, btypeID, ShowTrackInfoType, showdiscount, showdisrange);
                    }
                }

                // Whether the bill allows several warehouses is looked up by bill type and passed
                // to the default-warehouse step.
                bool useMultiWhs = new D9.BLL.Bill.BillParentBLL().GetBillUseMultiWhs(BillType);
                int whsID = param.GetValue<int>("WhsID");
                int addWhsID = param.GetValue<int>("addWhsID", 0);
                // Both warehouse steps need a non-zero WhsID. Stock figures also need the Stock
                // flag and are added after the default-warehouse data.
                dt = whsID != 0 ? new TCPtypeBLL().AddDefaultWhsPt(dt, whsID, useMultiWhs, addWhsID) : dt;
                dt = param.GetValue<bool>("Stock") && whsID != 0 ? new TCPtypeBLL().AddStockInfo(dt, whsID) : dt;
            }

            return dt;
        }
        private IHashObject GetLastSelectPage(int count)
        {
            return new TCPtypeBLL().GetLastSelectPage(SessionManager.GetLoginUser().UserId, count);
        }
        private int GetLastSelectParID()
        {
            return new TCPtypeBLL().GetLastSelectParID(SessionManager.GetLoginUser().UserId);
        }
        /// <summary>
        /// True only when both SearchStr and ExactSearchStr are missing or empty; any search text
        /// rules out the jump to the remembered page.
        /// </summary>
        private bool IsNotSearch(IHashObject param)
        {
            string SearchStr = param.GetValue<string>("SearchStr", string.Empty);
            string ExactSearchStr = param.GetValue<string>("ExactSearchStr", string.Empty);

            if (string.IsNullOrEmpty(SearchStr) && string.IsNullOrEmpty(ExactSearchStr))
            {
                return true;
            }
            return false;
        }
    }
}
