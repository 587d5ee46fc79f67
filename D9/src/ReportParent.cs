/*
 * Serves as the abstract base for report pages: it fills the page Context and client context with
 * display settings, permission flags and user-defined data, and answers the page's web-method
 * calls. Initialize runs a fixed sequence: DefaultSetttings, then the subclass's
 * InitializeContext, then DataSource stored under DataSourceName, then BindLimit, then
 * InitializeQuery with a Task that is disposed afterwards. Lookup, query-plan and bill-data calls
 * are passed on to BillParentBLL, QueryPlan, BillUtils, ProductInfo or DbHelper with little change
 * of their own. Build rewrites the gspx template by adding user-defined elements under nodes that
 * carry a ConfigID. The private isFirst flag links Initialize to FirstDefaultTable, and queryKey
 * backs DataSourceName.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

using D9.Base;
using D9.Bill;
using D9.Model;
using D9.Model.BaseInfo;
using D9.Model.Print;
using D9.Model.SysSet;
using D9.BLL;
using D9.BLL.BaseInfo;
using D9.Common.StType;
using D9.Common;
using D9.DAL.BaseInfo;
using D9.BLL.Login;
using D9.Interface.Model;
using System.Xml.Linq;
using StructureMap;
using D9.BLL.Bill;
using D9.Report;
using D9.UserDefined;
using D9.BLL.SysSet;

namespace D9
{
    /// <summary>
    /// 统计报表父类
    /// 用于获原始数据动态加载页面样式
    /// </summary>
    /// <remarks>
    /// 因为页面加载时，继承本类的子类需要传入自己的样式类型，所以不能实例化本类，需要本类的子类实例化
    /// 继承本类的子类须实现抽象方法
    /// </remarks>
    public abstract class ReportParent : BasePageParent<HashObject>, IDynamicGspxConfig
    {
        #region 成员变量

        //记录是否为第一次加载
        private bool isFirst = true;

        //记录查询的关键字
        private string queryKey = "";

        //项下标键
        private const string LimitKeyName = "Limits";

        /// <summary>
        /// One shared instance serves every lookup web method and getGoodsGraph on this page.
        /// </summary>
        private BillParentBLL bll = new BillParentBLL();

        protected ReportUtils utils = new ReportUtils();
        
        #endregion

        #region 虚事件
        /// <summary>
        /// 文件加载事件
        /// </summary>
        public override void Initialize()
        {
            // The base page is set up before any Context entries are written here, and
            // DefaultSetttings runs next so InitializeContext can already read the digit and
            // zero-fill settings.
            base.Initialize();
            //初始化页面默认设置参数
            DefaultSetttings();
            // The flag is reset on every Initialize, so the first FirstDefaultTable call after a
            // page load returns an empty table instead of querying.
            isFirst = true;
            // The same session connection string feeds both DataSource and the Task passed to
            // InitializeQuery.
            string strCon = ConnectionString();

            //初始化页面上下文
            InitializeContext();
            // InitializeContext runs first, so a DataSourceName set there decides the Context key;
            // otherwise the key is "gridData".
            Context[DataSourceName] = DataSource(strCon);
            
            //权限控制
            BindLimit();

            // The Task is disposed as soon as InitializeQuery returns, so subclasses must finish
            // their database setup inside that call.
            using (Task task = new Task(strCon))
            {
                //初始化报表查询所需的数据库对象
                InitializeQuery(task);
            }

            //客户端详细版本判断（用于控制权限中 教学版、ipad版本 是否允许操作）
            D9ZTInfoModel ztModel = LoginHelper.GetD9ZtInfo(SessionManager.ConnectionString);

            //当前语言版本类型
            Context["IsBaseVersion"] = int.Parse(ztModel.VersionCategory) > 1;
            // The raw category string goes to the client as it is, while the line above parses it
            // as an int and sets IsBaseVersion true only above 1: "2" gives true and "1" gives
            // false, and a non-integer string makes int.Parse throw.
            AddClientContext("VersionCategory", ztModel.VersionCategory);

            //单据扩展绑定
            BillDefinedInitialize bdefined = new BillDefinedInitialize();
            // Type 1 is set before the user-defined data is read, and Build sets the same value on
            // its own instance.
            bdefined.Type = 1;
            // GetConfigModuleID returns an empty list unless a subclass overrides it.
            AddClientContext("userdefinedata", bdefined.GetUserDefine(this.GetConfigModuleID()));
            
            //入库单、出库单可打印样式管理权限
            Context["IsCanPrintDraft"] = SessionManager.GetLoginUser().UserId == 1 || OperatorLimit.GetLimit(1712510);
            // Login user ID 1 gets both of these print-style flags; every other user is checked
            // against the two operator limit codes.
            Context["IsCanPrintPost"] = SessionManager.GetLoginUser().UserId == 1 || OperatorLimit.GetLimit(1712610);
        }
        
        /// <summary>
        /// 绑定权限
        /// </summary>
        protected virtual void BindLimit()
        {
            // obj gathers the same flags written to Context one by one, so the page also gets them
            // as a single object under the Limits key.
            IHashObject obj = new HashObject();
            IList<IHashObject> limitList = new List<IHashObject>();
            //筛选当前用户该单据权限
            GetBillLimits(ref limitList, GetMenuId());
            // With the list GetBillLimits builds, this loop runs once, for the single "Print"
            // entry.
            foreach (IHashObject item in limitList)
            {
                // LimitName becomes the Context key directly, so entries with equal names
                // overwrite each other.
                var i = item.GetValue<string>("LimitName");
                Context[i] = item.GetValue<bool>("Limit");
                obj[i] = Context[i];
            }
            Context[LimitKeyName] = obj;
            // These two flags are set for every user, the first from an operator limit code and
            // the second from the IsCostBase configuration value.
            Context["CostLimit"] = OperatorLimit.GetLimit(1131610);//利润权限
            Context["HistoryLimit"] = ConfigData.GeteValue<bool>(ConfigKey.IsCostBase);//成本查档
        }
        #endregion

        #region 权限控制
        /// <summary>
        /// 获取当前用户该单据权限
        /// </summary>
        private void GetBillLimits(ref IList<IHashObject> iList, int menuID)
        {
            // User ID 1 gets Print as true and returns early, so Context["LimitObj"] is never set
            // for that user.
            if (SessionManager.GetLoginUser().UserId == 1)
            {
                iList.Add(GetLimitObj("Print", true));
                return;
            }
            // All limit keys held for this menu ID are read in one call, and only their key names
            // are inspected below.
            IHashObject objLimit = OperatorLimit.GetLimit(OperatorLimit.LimitKey.MenuID, new int[] { menuID });
            // The raw limit object is kept in Context so the page can read it beyond the Print
            // flag.
            Context["LimitObj"] = objLimit;
            string[] str = objLimit.Keys.ToArray();

            // Print starts as false at index 0; a matching key later replaces it in place.
            iList.Add(GetLimitObj("Print", false));
            //格式 10015 + menuID
            foreach (string i in str)
            {
                // Each key must be at least five characters long, or Substring throws; only the
                // text after the first five characters is compared.
                string strTemp = i.Substring(5);
                if (strTemp == "11")
                {
                    // The entry is replaced rather than added, so the list keeps exactly one item
                    // even when several keys end in "11".
                    iList[0] = GetLimitObj("Print", true);
                }
            }
        }

        /// <summary>
        /// 权限对象
        /// </summary>
        public IHashObject GetLimitObj(string limitName, bool limit)
        {
            // Gives the shape BindLimit reads back: a LimitName string and a Limit bool.
            HashObject limitObj = new HashObject();
            limitObj["LimitName"] = limitName;
            limitObj["Limit"] = limit;
            return limitObj;
        }

        /// <summary>
        /// 是否有打印权限
        /// </summary>
        [WebMethod]
        public bool GetBillLimit(int menuID)
        {
            // User ID 1 passes every check; other users need a limit key for this menu whose text
            // after the first five characters is "10", so a key such as "1234510" returns true.
            if (SessionManager.GetLoginUser().UserId == 1)
            {
                return true;
            }
            IHashObject objLimit = OperatorLimit.GetLimit(OperatorLimit.LimitKey.MenuID, new int[] { menuID });
            string[] str = objLimit.Keys.ToArray();
            foreach (string i in str)
            {
                // The loop returns on the first match, and a key shorter than five characters
                // makes Substring throw.
                string strTemp = i.Substring(5);
                if (strTemp == "10")//打印权限为10
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Follows the same steps as GetBillLimit but looks for the suffix "11", the same test
        /// GetBillLimits uses to set the Print flag.
        /// </summary>
        [WebMethod]
        public bool GetBillEditLimit(int menuID)
        {
            if (SessionManager.GetLoginUser().UserId == 1)
            {
                return true;
            }
            IHashObject objLimit = OperatorLimit.GetLimit(OperatorLimit.LimitKey.MenuID, new int[] { menuID });
            string[] str = objLimit.Keys.ToArray();
            foreach (string i in str)
            {
                string strTemp = i.Substring(5);
                if (strTemp == "11")//样式管理权限为11
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 查看用户是否有取消过账权限
        /// </summary>
        public bool GetBillPostLimit(int menuID)
        {
            // Works like GetBillLimit with the suffix "13", but has no WebMethod attribute, so it
            // is reachable only from server code.
            if (SessionManager.GetLoginUser().UserId == 1)
            {
                return true;
            }
            IHashObject objLimit = OperatorLimit.GetLimit(OperatorLimit.LimitKey.MenuID, new int[] { menuID });
            string[] str = objLimit.Keys.ToArray();
            foreach (string i in str)
            {
                string strTemp = i.Substring(5);
                if (strTemp == "13")//取消过账权限为13
                {
                    return true;
                }
            }
            return false;
        }
        #endregion
        
        #region 虚方法
        /// <summary>
        /// 加载页面上下文
        /// </summary>
        public abstract void InitializeContext();

        /// <summary>
        /// 获取菜单对应ID
        /// </summary>
        protected abstract int GetMenuId();
        /// <summary>
        /// 初始查询必须给子类赋值一个查询后的DataSource，否则导出查询错误
        /// </summary>
        public abstract IPagerDataSource DataSource(string conString);

        /// <summary>
        /// 初始化报表查询
        /// </summary>
        public abstract void InitializeQuery(Task task);
        #endregion
        
        #region 通用方法
        /// <summary>
        /// 获取查询条件
        /// <value>查询条件</value>
        /// </summary>
        public IHashObject QueryParams
        {
            // Returns the base page's pageParams object itself, so changes made by callers show up
            // in the page parameters.
            get { return pageParams; }
        }
        
        /// <summary>
        /// 系统方案
        /// </summary>
        public abstract IHashObject GetSysPlan();
        
        /// <summary>
        /// 索引器关键字
        /// <value>索引器关键字</value>
        /// </summary>
        public string DataSourceName
        {
            // An empty or whitespace key falls back to "gridData", so setting "" or " " restores
            // the default.
            get { return string.IsNullOrWhiteSpace(queryKey) ? "gridData" : queryKey; }
            set { queryKey = value; }
        }

        /// <summary>
        /// 第一次加载表格数据
        /// </summary>
        protected bool FirstDefaultTable(ref IResultData re, IHashObject queryParams,params object[] gotoNext)
        {
            // The first call after Initialize reports success with an empty DataTable and returns
            // true, which tells the caller to skip the real query.
            if (isFirst)
            {

                // isFirst is cleared only when no extra arguments are passed; with any gotoNext
                // value, later calls keep returning the empty table.
                if(gotoNext.Length==0)
                    isFirst = false;

                re.IsSuccess = true;
                re.Data = new DataTable();
                return true;
            }
            else
            {
                // Once the first load is past, queryParams must contain a QueryF2 key, or an
                // exception tells the user to run a query first.
                if (!queryParams.ContainsKey("QueryF2"))
                {
                    throw new Exception("请先“查询”之后，再进行相应的操作！");
                }
            }
            // false means the caller should run the real query with queryParams.
            return false;
        }

        /// <summary>
        /// SqlHelper连接字符串
        /// <returns>连接字符串</returns>
        /// </summary>
        protected string ConnectionString()
        {
            // Returns the session's connection string unchanged; Initialize uses it for both
            // DataSource and InitializeQuery.
            return SessionManager.ConnectionString;
        }
        #endregion

        #region 基础资料查询帮助

        /// <summary>
        /// Each lookup web method in this region passes pageParam unchanged to the BillParentBLL
        /// method of the same name and returns that result.
        /// </summary>
        [NeedSyncProxy]
        [WebMethod]
        public IHashObject ExactPtype(IHashObject pageParam)
        {
            return this.bll.ExactPtype(pageParam);
        }
        [NeedSyncProxy]
        [WebMethod]
        public IHashObject ExactBtype(IHashObject pageParam)
        {
            return this.bll.ExactBtype(pageParam);
        }

        [NeedSyncProxy]
        [WebMethod]
        public IHashObject ExactDtype(IHashObject pageParam)
        {
            return this.bll.ExactDtype(pageParam);
        }

        [NeedSyncProxy]
        [WebMethod]
        public IHashObject ExactAreaType(IHashObject pageParam)
        {
            return this.bll.ExactAreaType(pageParam);
        }

        [NeedSyncProxy]
        [WebMethod]
        public IHashObject ExactEtype(IHashObject pageParam)
        {
            return this.bll.ExactEtype(pageParam);
        }

        [NeedSyncProxy]
        [WebMethod]
        public IHashObject ExactOperator(IHashObject pageParam)
        {
            return this.bll.ExactOperator(pageParam);
        }

        [NeedSyncProxy]
        [WebMethod]
        public IHashObject ExactKtype(IHashObject pageParam)
        {
            return this.bll.ExactKtype(pageParam);
        }

        [NeedSyncProxy]
        [WebMethod]
        public IHashObject ExactAtype(IHashObject pageParam)
        {
            return this.bll.ExactAtype(pageParam);
        }

        [NeedSyncProxy]
        [WebMethod]
        public IHashObject ExactPTtype(IHashObject pageParam)
        {
            return this.bll.ExactPTtype(pageParam);
        }
        [NeedSyncProxy]
        [WebMethod]
        public IHashObject ExactBillType(IHashObject pageParam)
        {
            return this.bll.ExactBillType(pageParam);
        }

        [NeedSyncProxy]
        [WebMethod]
        public IHashObject ExactVipCardType(IHashObject pageParam)
        {
            return this.bll.ExactVipCardType(pageParam);
        }
        #endregion

        #region 新查询方案
        /// <summary>
        /// 获取查询方案
        /// </summary>
        [WebMethod]
        public DataTable GetQueryPlan()
        {
            // Plans are listed for the menu ID supplied by the subclass.
            int menuId = GetMenuId();

            QueryPlan plan = new QueryPlan();

            return plan.GetQueryPlan(menuId);
        }

        /// <summary>
        /// 获取查询方案具体信息
        /// </summary>
        /// <param name="planID">方案ID</param>
        [WebMethod]
        public IHashObject GetQueryPlanDetail(int planID)
        {
            // Plan ID 0 is answered by the subclass's GetSysPlan instead of QueryPlan.
            if (planID == 0)
                return GetSysPlan();

            return new QueryPlan().GetQueryPlanDetail(planID);

        }

        /// <summary>
        /// 删除方案
        /// </summary>
        [WebMethod]
        public IResultData DelPlan(int planID)
        {
            return new QueryPlan().DelPlan(planID);
        }

        /// <summary>
        /// 设置方案开机默认
        /// </summary>
        [WebMethod]
        public IResultData DefaultPlan(int planID)
        {
            // DefaultPlan and AddPlan pass this page's menu ID, while DelPlan and SavePlan pass
            // only the plan ID.
            return new QueryPlan().DefaultPlan(planID, this.GetMenuId());
        }

        /// <summary>
        /// 保存方案
        /// </summary>
        /// <param name="param">方案参数</param>
        [WebMethod]
        public IResultData SavePlan(IHashObject param, int planID)
        {
            return new QueryPlan().SavePlan(param, planID);
        }

        /// <summary>
        /// 另存为方案
        /// </summary>
        /// <param name="param">方案参数</param>
        [WebMethod]
        public IResultData AddPlan(IHashObject param, string planName)
        {
            return new QueryPlan().AddPlan(param, planName, this.GetMenuId());
        }
        #endregion

        #region 动态gspx
        /// <summary>
        /// 重新加载不符合的Xml格式，例如子表时已添加了表头，则需要在此处理gspx格式
        /// </summary>
        protected virtual XDocument RehandlingXml(string xml)
        {
            // Subclasses override this to reshape the template; returning null makes Build send
            // the collected XML back without any ConfigID processing.
            return XDocument.Parse(xml.ToString());
        }

        /// <summary>
        /// 二进制流
        /// </summary>
        public Stream Build(XmlTextReader reader)
        {
            StringBuilder s = new StringBuilder();//Xml字符串
            // The outer XML of each node the reader reaches is appended to one string, which is
            // then parsed as a whole.
            while (reader.Read())
            {
                string text = reader.ReadOuterXml();
                s.Append(text);
            }
            XDocument doc = RehandlingXml(s.ToString());

            // The template goes out as UTF-8 bytes of the collected text, with no XML declaration
            // added.
            if (doc == null)
            {
                return new MemoryStream(Encoding.UTF8.GetBytes(s.ToString()));
            }

            //扩展gspx  获得所有ConfigID配置节点
            var nodes = doc.Descendants().Where(node => node.Attribute("ConfigID") != null).ToList();

            //负ID格式  处理模型表头等ID为空的情况.
            int menuID = this.GetMenuId();
            // For these two menu IDs every ConfigID node is renumbered in document order starting
            // at the negated menu ID, e.g. -10011 gives 10011, 10012, 10013.
            if (menuID == -10011 || menuID == -20011)
            {
                int i = 0;
                foreach (XElement element in nodes)
                {
                    element.SetAttributeValue("ConfigID", (-menuID) + i);
                    i++;
                }
            }

            // Every ConfigID attribute must hold integer text, or int.Parse throws.
            var confID = GetPageConfigID(nodes.Select(item => int.Parse(item.Attribute("ConfigID").Value)).ToList());

            //有配置界面
            if (nodes != null && nodes.Count > 0 && confID.Count > 0)
            {
                // Uses the same Type 1 as Initialize; XElementListByUserDefine fills
                // ConfigModelXElement with elements keyed by config ID.
                BillDefinedInitialize bdefined = new BillDefinedInitialize();
                bdefined.Type = 1;
                bdefined.XElementListByUserDefine(nodes, confID);
                foreach (var configModelXElement in bdefined.ConfigModelXElement)
                {
                    // Keys are matched against the attribute text as strings, and the first node
                    // with that ConfigID receives all elements listed for the key.
                    var pageXElement = nodes.Where(
                        item => item.Attribute("ConfigID").Value == configModelXElement.Key.ToString()).FirstOrDefault();
                    configModelXElement.Value.ForEach(item => pageXElement.Add(item));
                }
            }

            StringBuilder ss = new StringBuilder();
            // XDocument.ToString leaves out the XML declaration, so it is written here first.
            ss.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
            ss.AppendLine(doc.ToString());
            // Removes the empty default-namespace attributes that serialization can emit on
            // elements added without a namespace.
            string docStr = ss.ToString().Replace("xmlns=\"\"", "");
            return new MemoryStream(Encoding.UTF8.GetBytes(docStr));
        }
        /// <summary>
        /// 确保所用的ConfigID都是同一页面ConfigID
        /// </summary>
        private IDictionary<int, int> GetPageConfigID(List<int> pageConfigID)
        {
            // A page that implements IPageIdentity decides the ID mapping itself; otherwise each
            // nonzero ID maps to itself.
            var config = this as IPageIdentity;
            if (config == null)
            {
                // A null or empty list returns an empty map, which makes Build skip the
                // user-defined merge.
                if (pageConfigID == null || pageConfigID.Count == 0)
                    return new Dictionary<int, int>();
                IDictionary<int, int> confid = new Dictionary<int, int>();
                foreach (int itemID in pageConfigID)
                {
                    if (itemID != 0)
                    {
                        // Dictionary.Add throws on a duplicate key, so two nodes with the same
                        // nonzero ConfigID make Build fail on this path.
                        confid.Add(itemID, itemID);
                    }
                }
                return confid;
            }
            return config.GetPageConfigID(pageConfigID);
        }
        #endregion

        #region IDynamicGspxConfig 成员，用于处理浏览模板
        public bool NeedCache(string controllerName)
        {
            // Returns false for every controller name.
            return false;
        }
        /// <summary>
        /// 配置界面编号
        /// </summary>
        protected virtual List<int> GetConfigModuleID()
        {
            // The default is an empty list; Initialize passes this value to GetUserDefine.
            return new List<int>();
        }
        #endregion

        #region 单据自定义项

        public IHashObject GetBillCustomSettings(int billType, int definedType)
        {
            IHashObject ret = new HashObject();
            BillUtils bllUtil = new BillUtils();
            // The third argument is passed as the constant 1; each returned row needs DataType,
            // DefinedName and DisplayName columns.
            DataTable dt = bllUtil.GetBillCustomItem(billType, definedType, 1);
            string objName = "";
            foreach (DataRow dr in dt.Rows)
            {
                // DataType "0" gives the TaxtDefined prefix and any other value gives
                // NumberDefined, followed by the text after "Defined": a row "Defined3" with
                // DataType 0 becomes key "TaxtDefined3".
                if (dr["DataType"].ToString() == "0")
                {
                    objName = "TaxtDefined"
                        + dr["DefinedName"].ToString().Substring("Defined".Length);
                }
                else
                {
                    objName = "NumberDefined"
                        + dr["DefinedName"].ToString().Substring("Defined".Length);
                }
                // A DefinedName shorter than "Defined" makes Substring throw, and a later row with
                // the same key overwrites the earlier one.
                ret[objName] = dr["DisplayName"].ToString();

            }
            return ret;
        }

        public static void CustomSettings(IDictionary<string, object> delValue)
        {
            //货品自定义项
            BillUtils bllUtil = new BillUtils();
            IHashObjectList goodsUDEInfoList = bllUtil.GetGoodsCustomItem();
            IHashObject item;
            // Items 1 to 5 are each looked up by CustItemID; Single throws unless exactly one item
            // matches each ID.
            for (int i = 1; i <= 5; i++)
            {
                item = goodsUDEInfoList.Single(delegate(IHashObject r)
                {
                    return Convert.ToInt32(r["CustItemID"]) == i;
                });
                // Dictionary Add throws if the caller's dictionary already holds a CustName or
                // ShowCustomItem key for that number.
                delValue.Add("CustName" + i.ToString(), item["CustItemName"]);
                delValue.Add("ShowCustomItem" + i.ToString(), item["IsShow"]);
            }
        }

        /// <summary>
        /// 新增货品自定义项
        /// </summary>
        public static void AddCustVal(DataTable dt)
        {
            // Ensures all five string columns exist before rows are filled, so the column lookups
            // below find them.
            if (!dt.Columns.Contains("CustVal1"))
            {
                dt.Columns.Add("CustVal1", typeof(string));
            }
            if (!dt.Columns.Contains("CustVal2"))
            {
                dt.Columns.Add("CustVal2", typeof(string));
            }
            if (!dt.Columns.Contains("CustVal3"))
            {
                dt.Columns.Add("CustVal3", typeof(string));
            }
            if (!dt.Columns.Contains("CustVal4"))
            {
                dt.Columns.Add("CustVal4", typeof(string));
            }
            if (!dt.Columns.Contains("CustVal5"))
            {
                dt.Columns.Add("CustVal5", typeof(string));
            }
            ProductInfo productBLL = new ProductInfo();
            foreach (DataRow item in dt.Rows)
            {
                // Each row needs a GoodsID convertible to int, and custom items are queried once
                // per row.
                var goodsCustObj = productBLL.QueryCustomItems(Convert.ToInt32(item["GoodsID"]));
                for (var i = 0; i < goodsCustObj.Count; i++)
                {
                    // The column comes from CustItemID, so an ID outside 1 to 5 names a column the
                    // table does not have.
                    string colName = string.Format("CustVal{0}", goodsCustObj[i]["CustItemID"]);
                    // A string CustData is stored as it is; anything else is cast to IHashObject
                    // and its Txt entry is stored.
                    item[colName] = goodsCustObj[i]["CustData"].GetType().Name == "String"
                        ? goodsCustObj[i]["CustData"]
                        : (goodsCustObj[i]["CustData"] as IHashObject)["Txt"];
                }
            }
        }
        #endregion

        #region 价格权限
        /// <summary>
        /// 判断单价权限
        /// </summary>
        /// <param name="obj">OperatorLimit.GetLimit(OperatorLimit.LimitKey.Menu, new int[] { limitCode })</param>
        /// <param name="id">单价权限id</param>
        protected bool GetAllowLimit(IHashObject obj, int id)
        {
            // This check uses SessionManager.UserID, while the permission methods above use
            // GetLoginUser().UserId.
            if(SessionManager.UserID==1)
                return true;

            object result;

            // The code is looked up by its decimal text, e.g. 1132010 as "1132010"; a missing key
            // gives false, and a present value goes through Convert.ToBoolean.
            return obj.TryGetValue(id.ToString(), out result) && Convert.ToBoolean(result);
        }
        protected void GetDIYPriceLimit()
        {
            //数组里面表示的是权限的位数，数组的长度表示从第几位开始查起
            IHashObject limitObj = OperatorLimit.GetLimit(OperatorLimit.LimitKey.jurID,
                new int[] { 1132010, 1132110, 1132210, 1132310, 1132410, 1132510, 1132610, 1132710, 
                    1132810, 1132910, 1133010, 1133110, 1133210, 1133310, 1133410, 
                });

            // Each PriceDisPn is true only when price column n is displayed and its code is
            // allowed; Price6 pairs with 1132010, and each following price adds 100, so Price7
            // pairs with 1132110.
            IHashObject priceDisplay = new ProductInfo().GetPriceHasDisplay();
            Context["PriceDisP6"] = priceDisplay.GetValue<bool>("Price6", false) ? this.GetAllowLimit(limitObj, 1132010) : false;
            Context["PriceDisP7"] = priceDisplay.GetValue<bool>("Price7", false) ? this.GetAllowLimit(limitObj, 1132110) : false;
            Context["PriceDisP8"] = priceDisplay.GetValue<bool>("Price8", false) ? this.GetAllowLimit(limitObj, 1132210) : false;
            Context["PriceDisP9"] = priceDisplay.GetValue<bool>("Price9", false) ? this.GetAllowLimit(limitObj, 1132310) : false;
            Context["PriceDisP10"] = priceDisplay.GetValue<bool>("Price10", false) ? this.GetAllowLimit(limitObj, 1132410) : false;
            Context["PriceDisP11"] = priceDisplay.GetValue<bool>("Price11", false) ? this.GetAllowLimit(limitObj, 1132510) : false;
            Context["PriceDisP12"] = priceDisplay.GetValue<bool>("Price12", false) ? this.GetAllowLimit(limitObj, 1132610) : false;
            Context["PriceDisP13"] = priceDisplay.GetValue<bool>("Price13", false) ? this.GetAllowLimit(limitObj, 1132710) : false;
            Context["PriceDisP14"] = priceDisplay.GetValue<bool>("Price14", false) ? this.GetAllowLimit(limitObj, 1132810) : false;
            Context["PriceDisP15"] = priceDisplay.GetValue<bool>("Price15", false) ? this.GetAllowLimit(limitObj, 1132910) : false;
            Context["PriceDisP16"] = priceDisplay.GetValue<bool>("Price16", false) ? this.GetAllowLimit(limitObj, 1133010) : false;
            Context["PriceDisP17"] = priceDisplay.GetValue<bool>("Price17", false) ? this.GetAllowLimit(limitObj, 1133110) : false;
            Context["PriceDisP18"] = priceDisplay.GetValue<bool>("Price18", false) ? this.GetAllowLimit(limitObj, 1133210) : false;
            Context["PriceDisP19"] = priceDisplay.GetValue<bool>("Price19", false) ? this.GetAllowLimit(limitObj, 1133310) : false;
            Context["PriceDisP20"] = priceDisplay.GetValue<bool>("Price20", false) ? this.GetAllowLimit(limitObj, 1133410) : false;
        }
        #endregion

        /// <summary>
        /// 初始化页面默认参数
        /// </summary>
        public void DefaultSetttings()
        {
            NewD9Settings settings = D9DitSettingsSession.GetDitSessionValue();
            // Each Decimal entry equals its digit count only when zero-fill is on, else 0: QtyDit
            // 2 with IsQtyZeroFill false gives DecimalQtyDit 0.
            var value = new Dictionary<string, object>
            {
                {"LabelStyle",D9Settings.LabelStyle},
                {"PriceDit",settings.PriceDit}, 
                {"QtyDit",settings.QtyDit},
                {"DecimalQtyDit",settings.IsQtyZeroFill?settings.QtyDit:0},
                {"TotalDit",settings.TotalDit},
                {"DecimalTotalDit",settings.IsTotalZeroFill?settings.TotalDit:0},
                {"DecimalPriceDit",settings.IsPriceZeroFill?settings.PriceDit:0},
                {"DiscountDit",settings.DiscountDit},
                {"TaxRateDit",settings.TaxRateDit},
                {"IsPriceZeroFill",settings.IsPriceZeroFill},
                {"IsQtyZeroFill",settings.IsQtyZeroFill},
                {"IsTotalZeroFill",settings.IsTotalZeroFill},
                {"IsDiscountZeroFill",settings.IsDiscountZeroFill},
                {"IsTaxRateZeroFill",settings.IsTaxRateZeroFill},
                //订单跟踪报表过滤条件，页面存储
                {"FilterReport",false},
                {"TextMath","0=包含,1=等于"}
            };

            // Every setting is written both to the server Context and to the client context, under
            // the same key.
            foreach (var v in value)
            {
                Context[v.Key] = v.Value;
                this.AddClientContext(v.Key, v.Value);
            }
        }
        public IHashObject GetFormula(int BillType)
        {
            IHashObject val = new HashObject();
            // BillType is bound as a parameter; the rows come back sorted by the order column.
            using (DbHelper db = new DbHelper(SessionManager.ConnectionString))
            {
                db.AddParameter("@BillType",BillType);
                IHashObjectList list = db.Select("SELECT ColumnDataField,ColumnName,Formula,DisplayFormula,BillType FROM SS_BillFormula WHERE BillType=@BillType order BY [order]");
                for (int i = 0; i < list.Count; i++)
                {
                    // Only Formula is stored, keyed by ColumnDataField, so a later row with the
                    // same field overwrites an earlier one.
                    val[list[i]["ColumnDataField"].ToString()] = list[i]["Formula"];
                }
            }
            return val;
        }
        #region 打印
        /// <summary>
        /// AJax批量打印
        /// </summary>
        [WebMethod]
        public Model.Print.Print.PrintResultDto GetMulPrintList(string billNo, string billType)
        {
            // The IMEI switch is read once and decides whether a third result set is read for
            // serial numbers.
            var isOpenIMEI = ConfigData.GeteValue<bool>(Model.ConfigKey.IsOpenIMEI);
            switch (billType)
            {
                // Only bill types "101" and "201" are handled; both branches follow the same steps
                // with purchase or sales models and different procedures and titles.
                case "101":
                    List<BuyPrintIndexModel> IBills=new List<BuyPrintIndexModel>();
                    List<BuyPrintDetailModel> IBillDs = new List<BuyPrintDetailModel>();
                    using (var db = new Galbenia.Web.Script.DbHelper(SessionManager.ConnectionString))
                    {
                        db.AddParameter("@billNo", billNo);
                        // The first result set holds bill headers and the second the detail lines;
                        // a third set is read only when IMEI is on.
                        var dts = db.ExecuteProcedureEx("UP_PD_BuyBillPrint");
                        IBills = dts[0].ToList<BuyPrintIndexModel>();
                        IBillDs = dts[1].ToList<BuyPrintDetailModel>();
                        if (isOpenIMEI)
                        {
                            var sn = Galbenia.Web.Script.DbHelper.DataTableToObjectList(dts[2]);//通过单据得到的记录
                            foreach (var item in IBillDs)//dt在接受的详细表遍历
                            {
                                string tempSerial = "";
                                int cnt = 0;
                                foreach (var itemSN in sn)
                                {
                                    // Serial rows are matched to a detail line by both detail ID
                                    // and bill number; two matches "A" and "B" give Serials "A " +
                                    // "B " = "A B " and SNQty 2.
                                    if (item.DId == Convert.ToInt32(itemSN["BillDID"]) && item.IBillNo == Convert.ToInt32(itemSN["BillNo"]))
                                    {
                                        tempSerial += itemSN["Serial"].ToString() + " ";
                                        cnt++;
                                    }
                                }
                                item.SNQty = cnt;
                                item.Serials = tempSerial;
                            }    
                        }
                        // Headers and details are passed with their bill number selectors and the
                        // printed title.
                        return PrintTools.CreateObject(IBills, IBillDs, a => a.BillNo, b => b.IBillNo, "采购入库单");
                    }
                case "201":
                    List<SalePrintIndexModel> OBills = new List<SalePrintIndexModel>();
                    List<SalePrintDetailModel> OBillDs = new List<SalePrintDetailModel>();
                    using (var db = new Galbenia.Web.Script.DbHelper(SessionManager.ConnectionString))
                    {
                        db.AddParameter("@billNo", billNo);
                        var dts = db.ExecuteProcedureEx("UP_PD_SellBillPrint");
                        OBills = dts[0].ToList<SalePrintIndexModel>();
                        OBillDs = dts[1].ToList<SalePrintDetailModel>();
                        if (isOpenIMEI)
                        {
                            var sn = Galbenia.Web.Script.DbHelper.DataTableToObjectList(dts[2]);
                            foreach (var item in OBillDs)
                            {
                                string tempSerial = "";
                                int cnt = 0;
                                foreach (var itemSN in sn)
                                {
                                    if (item.DId == Convert.ToInt32(itemSN["BillDID"]) && item.IBillNo == Convert.ToInt32(itemSN["BillNo"]))
                                    {
                                        tempSerial += itemSN["Serial"].ToString() + " ";
                                        cnt++;
                                    }
                                }
                                item.SNQty = cnt;
                                item.Serials = tempSerial;
                            }
                        }
                        return PrintTools.CreateObject(OBills, OBillDs, a => a.BillNo, b => b.IBillNo, "销售出库单");
                    }
                // Any other bill type returns null, without opening a database connection.
                default:
                    return null;
            }
        }
       /// <summary>
       /// 获取条码打印样式控制
       /// </summary>
        [WebMethod]
        public IHashObject GetBillPrintSetInfo(int BillTypeID)
        {
            IHashObject val = new HashObject();
            string strSQL = "SELECT NewStatusPrint,SaveStatusPrint,PostStatusPrint,AfterPostPrint,AfterSavePrint,PrintCount,ExportRecordPrintCount FROM SS_BillPrintSet WHERE BillTypeID=@BillTypeID";
            using (var db = new Galbenia.Web.Script.DbHelper(SessionManager.ConnectionString))
            {
                db.AddParameter("@BillTypeID",BillTypeID);
                // Only the first matching row is returned, and the parameterized query binds
                // BillTypeID.
                val = db.SelectFirstRow(strSQL);
            }
            return val;
        }

        /// <summary>
        /// 数据打印检查
        /// </summary>
        [WebMethod]
        public IResultData doCheckPrintLog(PrintLogModel pmodel)
        {
            // ExportRecordPrintCount must be integer text, or int.Parse throws. A bill type
            // without a print settings row has no export count.
            IHashObject printSet = GetBillPrintSetInfo(pmodel.BillTypeID);
            int? exportPrintCount = printSet == null ? (int?)null : int.Parse(printSet["ExportRecordPrintCount"].ToString());
            var rs = ObjectFactory.GetInstance<IResultData>();
            // When ExcuteType is 4 and the export count is 0, the call succeeds without logging; a
            // missing settings row gives null, which does not match 0.
            if (pmodel.ExcuteType == 4 && exportPrintCount == 0)
            {
               rs.IsSuccess = true;
               return rs;
            }
            var result = ObjectFactory.GetInstance<D9.BLL.SysSet.BillPrintSetBLL>();
            // Before the count check, the log entry is filled with the caller's IP, a count of 1,
            // the login user and the current local time as text.
            pmodel.PrintIP = WeiXinGraspSdk.HttpService.GetIP();
            pmodel.PrintCount = 1;
            pmodel.PrintEID = SessionManager.GetLoginUser().UserId;
            pmodel.PrintTime = DateTime.Now.ToString();
            return result.CheckPrintCount(pmodel);
        }

        [WebMethod]
        public DataTable getGoodsGraph(string GoodsID)
        {
            // A null or empty ID returns null without calling the business layer.
            if (string.IsNullOrEmpty(GoodsID))
            {
                return null;
            }

            return bll.getGoodsGraph(GoodsID);
        }
        #endregion

    }
}
