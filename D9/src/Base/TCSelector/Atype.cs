/*
 * Runs a selector page for finance items and accounts. Initialize fills Context with dialog size,
 * search text, query type, balance-column visibility and a TCAtypePagerSource built from the same
 * page parameters. The pager fills in any missing parameters and maps FinanceType to a root ParID.
 * Each page request then runs UP_BD_TCAtypeList and stores the table, and DoSum later reads the
 * row total from it, so DoQuery has to run before DoSum. For account-type finance types with no
 * search text, the first query jumps to the page and parent node the user last selected, as given
 * by TCAtypeBLL.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using D9.Model;
using D9.BLL.BaseInfo;
using System.Data;
using D9.Common;
using D9.BLL;
using Galbenia.Task;
using D9.Interface.Model;
using D9.DAL;
using D9.BLL.Login;
using D9.BLL.BaseInfo.TCSelector;
using Galbenia.Web;

namespace D9.Base.TCSelector
{
    public class TCAtype : BasePageParent
    {

        public override void Initialize()
        {
            base.Initialize();
            // pageParams can be null when no parameters were passed; an empty object keeps the
            // ContainsKey lookups below from throwing.
            if (pageParams == null)
            {
                pageParams = new HashObject();
            }
            if (!pageParams.ContainsKey("showSelect"))
            {
                pageParams["showSelect"] = "0";
            }
            // Only the exact text "1" gives true. The "0" default set above means the lookup never
            // hits a missing key.
            Context["showSelect"] = pageParams["showSelect"].ToString() == "1" ? true : false;
            //获取初始化查询
            Context["Search"] = pageParams.ContainsKey("SearchStr") ? pageParams.GetValue<string>("SearchStr") : "";
            //查询类型 0-收支项目编码,1-名称，2-卡关键字
            Context["SelectValue"] = pageParams.ContainsKey("QueryType") ? pageParams.GetValue<int>("QueryType") : 2;
            //默认大小
            Context["DefaultHeight"] = 400;
            Context["DefaultWidth"] = 600;
            //收支项目选择器余额列是否显示          
            Context["IsVisible"] = IsShowBalance(pageParams);
            Context["TotalDit"] = D9DitSettingsSession.GetDitSessionValue().TotalDit;
            // The pager receives the same pageParams, so the FinanceType, SearchStr and QueryType
            // seen here also drive its stored-procedure query.
            Context["gridData"] = new TCAtypePagerSource(pageParams);

        }
       

        /// <summary>
        /// Returns whatever TCAtypeBLL.GetParID gives for the item within the given finance type; a
        /// new BLL object is created on each call.
        /// </summary>
        [WebMethod, NeedSyncProxy]
        public int GetParID(int atypeID, int financeType)
        {
            TCAtypeBLL atypeBll = new TCAtypeBLL();
            return atypeBll.GetParID(atypeID, financeType);
        }


        /// <summary>
        /// Runs the finance BLL's pre-save check as a blank-add action and returns its result
        /// directly; this method does nothing else.
        /// </summary>
        [WebMethod]
        public IResultData CheckAdd(BDFinanceModel model)
        {
            //检验编码
            ActionType type = new ActionType();
            type.action = "add";
            type.actionName = "空白新增";
            // The factory result is cast to BDFinanceBLL, so a different returned type would throw
            // InvalidCastException here.
            BDFinanceBLL financeBll = (BDFinanceBLL)BaseManager.CreateInstall<BDFinanceModel>(BaseInfoType.BDFinanceBLL);
            return financeBll.BeforeCheck(model, type);
        }

        protected override int GetMenuId()
        {
            return 2505;
        }

        /// <summary>
        /// Client-callable form of the pager's private lookup, keyed by the logged-in user's id.
        /// </summary>
        [WebMethod]
        public IHashObject GetLastSelectPage(int pageSize,int financeType)
        {
            TCAtypeBLL atype = new TCAtypeBLL();
            return atype.GetLastSelectPage(SessionManager.GetLoginUser().UserId, pageSize, financeType);
        }
        //余额列是否显示
        private bool IsShowBalance(HashObject param)
        {
            bool result = false;
            int financeType = param.GetValue<int>("FinanceType");
            // Only FinanceType 1, 2, 6, 7, 11, 12 or 13 checks OperatorLimit.GetLimit(1630510).
            // For example, 3 gives false at once, and 14 also gives false even though the pager
            // treats it as an account type.
            if (financeType == 1 || financeType == 2 || financeType == 6 || financeType == 7 || financeType == 11 || financeType == 12 || financeType == 13)
            {
                result = OperatorLimit.GetLimit(1630510);
            }
            return result;
        }
    }
    [Serializable]
    public class TCAtypePagerSource : SpPagerDataSource
    {
        /// <summary>
        /// Holds the last DoQuery result so DoSum can read the row total from it.
        /// </summary>
        private DataTable table;
        /// <summary>
        /// Set to true by the constructor only for the account finance types, and cleared after the
        /// first jump so later pages use normal offset paging.
        /// </summary>
        private bool Islocation = false;

        public TCAtypePagerSource(IHashObject param)
            : base(SessionManager.ConnectionString)
        {
            // Caller values are copied first, so the defaults below only fill missing keys. ParID
            // is the exception: the switch overwrites it for every listed FinanceType.
            param.CopyTo(queryParams);
            if (!queryParams.ContainsKey("ParID"))
            {
                // A default ParID of 1 survives only when FinanceType matches no case below; for
                // example, 15 keeps the caller's ParID, or 1 if none was given.
                queryParams["ParID"] = 1;
            }
            if (!queryParams.ContainsKey("FinanceType"))
            {
                queryParams["FinanceType"] = 0;//0-收支类1-账本
            }
            // Maps the finance type to the root node the list starts from; for example, 8 gives
            // ParID 3 and 10 gives ParID 36.
            switch (queryParams.GetValue<int>("FinanceType"))
            {
                case 0://收支类
                    queryParams["ParID"] = 1;//收支
                    break;
                // Cases 1, 2, 6, 7, 11, 12, 13 and 14 all share ParID 2 and are the only ones that
                // enable jumping to the last selection.
                case 1://资金账户
                case 2://银行账户
                case 6: //银行现金账户6
                case 7://其他账户7
                case 11: //应收应付银行账户
                case 12://应收应付银行现金账户
                case 13://应收应付其他账户
                case 14://收款
                    queryParams["ParID"] = 2;//账本
                    Islocation = true;//获取上次选择的路径
                    break;
                case 3: //费用类型
                    queryParams["ParID"] = 10; 
                    break;
                case 4://应收费用类型
                    queryParams["ParID"] = 13; 
                    break;
                case 5: //收支费用类型
                    queryParams["ParID"] = 5;
                    break;
                case 8: //到款单
                    queryParams["ParID"] = 3; 
                    break;
                case 9:   //收款单
                    queryParams["ParID"] = 4; 
                    break;
                case 10: //授信项目
                    queryParams["ParID"] = 36; 
                    break;
            }
            if (!queryParams.ContainsKey("SearchStr"))
            {
                queryParams["SearchStr"] = "";
            }
            if (!queryParams.ContainsKey("ExactSearchStr"))
            {
                queryParams["ExactSearchStr"] = "";
            }
            if (!queryParams.ContainsKey("QueryType"))
            {
                queryParams["QueryType"] = 2;
            }
            if (!queryParams.ContainsKey("showStopped"))
            {
                queryParams["showStopped"] = false;
            }
            if (!queryParams.ContainsKey("VipCardID"))
            {
                queryParams["VipCardID"] = 0;//充掉账户
            }
            if (!queryParams.ContainsKey("BtypeId"))
            {
                queryParams["BtypeId"] = 0;//客户资金信用额度查询
            }
            // Always replaced with the logged-in user's id, whatever the caller passed.
            queryParams["OperatorID"] = SessionManager.GetLoginUser().UserId;
            queryParams["PageNo"] = 1;
            queryParams["PageSize"] = 15;
            // Computed once here and not refreshed by DoQuery: true only when both search strings
            // are empty.
            queryParams["IsTree"] = IsNotSearch(queryParams);
        }

        protected override DataTable DoQuery(DbHelper dbHelper, int first, int count)
        {
            // Keeps column names in the case the procedure returns.
            dbHelper.FieldNameToLower = false;
            int fromType = queryParams.GetValue<int>("FinanceType");
            // The saved page is fetched on every call, even when the jump branch is not taken.
            IHashObject page = GetLastSelectPage(count, fromType);
            // A null result becomes an empty object, so the Count check below cannot throw and
            // simply makes the jump fail.
            if (page == null)
                page = new HashObject();
            IHashObject pageRow = page;
            int billType = queryParams.GetValue<int>("BillType", 0);
            // Payment, receipt, purchase, purchase return and expense bills always start from the
            // computed page, never the saved one.
            bool ignoresSavedPage = (billType == 401 || billType == 402 || billType == 101 || billType == 102 || billType == 404);
            //加载到当前路径
            if (Islocation && IsNotSearch(queryParams) && pageRow.Count != 0 && !ignoresSavedPage)
            {
                // Jump branch: it needs an account type, no search text, a saved page and a bill
                // type outside the listed five. It runs once, after which Islocation is false.
                queryParams["PageNo"] = pageRow.GetValue<int>("PageNo", 1);
                queryParams["ParID"] = GetLastSelectParID(fromType);
                Islocation = false;
            }
            else
            {
                // Converts the zero-based first row to a one-based page using decimal math. For
                // example, first 30 with count 15 gives 31/15 = 2.07, which rounds up to page 3,
                // and first 0 gives page 1. A count of 0 throws DivideByZeroException.
                int no = (int)Math.Ceiling((double)((first + 1M) / count));
                queryParams["PageNo"] = no;
            }
            queryParams["PageSize"] = count;
            // Rewrites BtypeId as an int, with 0 when missing, before it goes to the procedure.
            queryParams["BtypeId"] = queryParams.GetValue<int>("BtypeId", 0);
            // The procedure receives every key in queryParams, including any extra keys the caller
            // passed in.
            table = dbHelper.ExecuteProcedure("UP_BD_TCAtypeList", queryParams);
            return table;
        }
        protected override IHashObject DoSum(DbHelper dbHelper, out int itemCount)
        {
            itemCount = 0;
            if (table != null && table.Rows.Count > 0)
            {
                // The total is taken from the rowcount column of the first row; a null or empty
                // table gives 0.
                itemCount = Convert.ToInt32(table.Rows[0]["rowcount"]);
            }
            // No summary totals are produced, only an empty object.
            return new HashObject();
        }

        private IHashObject GetLastSelectPage(int count, int financeType)
        {
            TCAtypeBLL accounType = new TCAtypeBLL();
            return accounType.GetLastSelectPage(SessionManager.GetLoginUser().UserId, count, financeType);
        }

        private int GetLastSelectParID(int financeType)
        {
            TCAtypeBLL accounType = new TCAtypeBLL();
            return accounType.GetLastSelectParID(SessionManager.GetLoginUser().UserId, financeType);
        }

        /// <summary>
        /// 判断查询条件是否有值
        /// </summary>
        /// <param name="param"></param>
        private bool IsNotSearch(IHashObject param)
        {
            string search = param.GetValue<string>("SearchStr", string.Empty);
            string exactSearch = param.GetValue<string>("ExactSearchStr", string.Empty);
            // True only when both strings are null or empty; whitespace alone counts as a search.
            return string.IsNullOrEmpty(search) && string.IsNullOrEmpty(exactSearch);
        }
    }
}
