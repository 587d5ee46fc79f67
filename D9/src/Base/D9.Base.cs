/*
 * Builds the server side of web pages that maintain business-unit records, their category tree and
 * custom base data, putting values into each page's Context for client script to read.
 * BasePageParent<T> writes layout defaults and a grid-configuration flag when it initializes. The
 * abstract BasePageParent adds ten operation-permission flags for the menu id its subclass
 * supplies, plus tree-expansion and version settings. Subclasses must call base.Initialize before
 * adding their own keys, so later writes under the same key win. BtypeEdit prepares add, copy or
 * modify forms and the price levels the user may choose, BtypeList handles list, tree and status
 * actions, and every successful change writes an operation record through BtypeInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using System.Data;
using D9.BLL;
using Newtonsoft.Json;
using Galbenia.Web.Script.UI;
using Galbenia;
using System.Web.Security;
using D9.BLL.BaseInfo.BtypeInfo;
using D9.BLL.Bill;
using D9.BLL.BaseInfo;
using D9.Common;
using D9.Model;
using D9.Interface.Model;
using D9.Model.Bill;
using D9.Interface.BLL;
using D9.Model.Bill.Sale;
using D9.Model.BaseInfo;
using Galbenia.Task;
using Newtonsoft.Json.Linq;
using D9.BLL.Bill.Sale;
using D9.BLL.BaseInfo;
using MyGJP.SDK;
using MyGJP.SDK.InterfaceEntity;
using MyGJP.SDK.InterfaceHandle;

namespace D9.Base
{
    [NeedLogin]
    public class BasePageParent<T> : Page<T> where T:new()
    {
        /// <summary>
        /// Runs the framework's own initialization first and only then writes the defaults, so the
        /// defaults are in place before any subclass adds its keys.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            DefaultSetttings(this.Context);
        }

        /// <summary>
        /// Reads the client size with 1000 and 700 passed to the lookups, and fixes both the
        /// visible row count and the pager size at 15. It writes through this.Context, not through
        /// the context parameter.
        /// </summary>
        private void DefaultSetttings(ScriptContext context)
        {
            //页面宽度，高度
            //列表页面显示行数
            var style = new Dictionary<string, object>
            {
                {"DefaultWidth",Context.GetClientWidth(1000) },
                {"DefaultHeight",Context.GetClientHeight(700) },
                {"DisplayRowCount",15},
                {"PagerPageSize",15},
                {"LabelStyle",D9Settings.LabelStyle }
            };

            // Each entry is stored under its key, replacing any value that key already held in the
            // page Context.
            foreach (var item in style)
            {
                this.Context[item.Key] = item.Value;
            }

            // User id 1 gets grid configuration without any lookup, because the || skips the check
            // on limit 1712210. Every other user needs that limit.
            Context["IsCanConfigGrid"] = BLL.SessionManager.GetLoginUser().UserId == 1 || BLL.Login.OperatorLimit.GetLimit(1712210);
        }
    }

    /// <summary>
    /// Subclasses must supply GetMenuId, and that id decides which menu's granted permissions
    /// become the page's operation flags.
    /// </summary>
    [NeedLogin]
    public abstract class BasePageParent : BasePageParent<HashObject>
    {
        /// <summary>
        /// Context key that holds one object with every limit flag, in addition to each flag being
        /// stored under its own name.
        /// </summary>
        private const string LimitKeyName = "Limits";

        protected abstract int GetMenuId();

        public override void Initialize()
        {
            base.Initialize();

            BindLimit();

            var expandTreeNode = new BLL.SysSet.AboutSoftBLL().getOtherCfg(BLL.SessionManager.ConnectionString).Select(string.Format("CfgName='IsExpandTreeNode'"));
            D9ZTInfoModel zt = D9.BLL.LoginHelper.GetD9ZtInfo(BLL.SessionManager.ConnectionString);

            this.AddClientContext("IsExpandTreeNode", int.Parse(expandTreeNode[0]["CfgValue"].ToString()));
            this.AddClientContext("VersionCategory", zt.VersionCategory);
        }

        /// <summary>
        /// After this runs, a client can read a flag either as a top-level key such as AddLimit or
        /// through the Limits object. Both hold the same boolean.
        /// </summary>
        protected virtual void BindLimit()
        {
            IHashObject limitObj = new HashObject();
            IList<IHashObject> limits = new List<IHashObject>();

            GetBillLimits(ref limits, GetMenuId());

            foreach (var item in limits)
            {
                var pageKey = item.GetValue<string>("LimitName");
                this.Context[pageKey] = item.GetValue<bool>("Limit");

                limitObj[pageKey] = this.Context[pageKey];
            }

            this.Context[LimitKeyName] = limitObj;
        }

        /// <summary>
        /// 获取表单操作权限
        /// </summary>
        /// <param name="iList"></param>
        /// <param name="menuID"></param>
        private void GetBillLimits(ref IList<IHashObject> iList, int menuID)
        {
            // User id 1 gets all ten flags set to true and returns before any permission lookup.
            if (BLL.SessionManager.GetLoginUser().UserId == 1)
            {
                iList.Add(GetLimitObj("AddLimit", true));
                iList.Add(GetLimitObj("ModifyLimit", true));
                iList.Add(GetLimitObj("DeleteLimit", true));
                iList.Add(GetLimitObj("StopLimit", true));
                iList.Add(GetLimitObj("PrintLimit", true));
                iList.Add(GetLimitObj("ImportLimit", true));
                iList.Add(GetLimitObj("AddClassLimit", true));
                iList.Add(GetLimitObj("AddChildLimit", true));
                iList.Add(GetLimitObj("ModifyClassLimit", true));
                iList.Add(GetLimitObj("DeleteClassLimit", true));
                return;
            }
            // Only the keys of the returned granted-permission map are used. Each key is an
            // encoded string that the loop below decodes.
            var query = BLL.Login.OperatorLimit.GetLimit(BLL.Login.OperatorLimit.LimitKey.MenuID, new[] { menuID }).Keys.ToArray();

            // All ten flags start out false in a fixed order. The switch below replaces entries by
            // index 0–9, so this order must match those indices.
            iList.Add(GetLimitObj("AddLimit", false));
            iList.Add(GetLimitObj("ModifyLimit", false));
            iList.Add(GetLimitObj("DeleteLimit", false));
            iList.Add(GetLimitObj("StopLimit", false));
            iList.Add(GetLimitObj("PrintLimit", false));
            iList.Add(GetLimitObj("ImportLimit", false));
            iList.Add(GetLimitObj("AddClassLimit", false));
            iList.Add(GetLimitObj("AddChildLimit", false));
            iList.Add(GetLimitObj("ModifyClassLimit", false));
            iList.Add(GetLimitObj("DeleteClassLimit", false));

            // Each key is decoded by position: the character at index 2 is the category, and
            // everything from index 5 on is the column. For example, "ab1cd12" gives "1" and "12",
            // so case "1-12" sets ModifyLimit. A key shorter than 5 characters makes Substring
            // throw.
            foreach (string p in query)
            {
                string allower = p.Substring(2, 1);
                string column = p.Substring(5);
                //allower:1表示表单，2表示类别

                switch (allower + "-" + column)
                {
                    case "1-11":
                        iList[0] = GetLimitObj("AddLimit", true);
                        break;
                    case "1-12":
                        iList[1] = GetLimitObj("ModifyLimit", true);
                        break;
                    case "1-13":
                        iList[2] = GetLimitObj("DeleteLimit", true);
                        break;
                    case "1-14":
                        iList[3] = GetLimitObj("StopLimit", true);
                        break;
                    case "1-15":
                        iList[4] = GetLimitObj("PrintLimit", true);
                        break;
                    case "1-16":
                        iList[5] = GetLimitObj("ImportLimit", true);
                        break;
                    case "2-10":
                        iList[6] = GetLimitObj("AddClassLimit", true);
                        break;
                    case "2-11":
                        iList[7] = GetLimitObj("AddChildLimit", true);
                        break;
                    case "2-12":
                        iList[8] = GetLimitObj("ModifyClassLimit", true);
                        break;
                    case "2-13":
                        iList[9] = GetLimitObj("DeleteClassLimit", true);
                        break;
                    // Cases 2-14 and 2-15 are recognized but change nothing, and any combination
                    // not listed is ignored too.
                    case "2-14":
                        break;
                    case "2-15":
                        break;
                }

            }
        }

        /// <summary>
        /// Builds the two-key entry, LimitName and Limit, that BindLimit reads back.
        /// </summary>
        public IHashObject GetLimitObj(String limitName, bool limit)
        {
            var limitKey = new HashObject();

            limitKey["LimitName"] = limitName;
            limitKey["Limit"] = limit;
            return limitKey;
        }
        #region 公共调取单位
        /// <summary>
        /// 获取全部单位类别信息
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public object RefreshTreeNode(string baseType)
        {
            // Loads the category tree for the given base type code and converts it for client
            // script. The cast throws if CustomData is not an ITreeNode.
            var action = BaseManager.CreateInstall<D9.Model.BaseInfo.TreeNodeManageModel>(BaseInfoType.TreeNodeManage);
            return TreeView.GetNodeScriptData((ITreeNode)action.QueryData<object>(baseType).CustomData);
        }

        /// <summary>
        /// 获取权限对象
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        protected bool GetAllowLimit(IHashObject obj, int id)
        {
            // User id 1 is always allowed. Anyone else needs an entry keyed by the id as a decimal
            // string whose value converts to true, and a missing entry means not allowed.
            if (SessionManager.UserID == 1) return true;

            object value;
            return obj.TryGetValue(id.ToString(), out value) && Convert.ToBoolean(value);

        }

        //获取有控制的单价T
        protected void GetDIYPriceLimit()
        {
            // Price n (6–20) pairs with permission id 1132010 + 100 × (n − 6), so Price10 uses
            // 1132410. A flag is true only when the price is marked as displayed and the
            // permission is granted. When the display flag is missing or false, the permission is
            // not checked.
            var bl = BLL.Login.OperatorLimit.GetLimit(BLL.Login.OperatorLimit.LimitKey.jurID, new[] { 1132010, 1132110, 1132210, 1132310, 1132410, 1132510, 1132610, 1132710, 1132810, 1132910, 1133010, 1133110, 1133210, 1133310, 1133410 });
            var priceHasDisplay = new ProductInfo().GetPriceHasDisplay();
            Context["PriceDisP6"] = priceHasDisplay.GetValue<bool>("Price6", false) ? GetAllowLimit(bl, 1132010) : false;
            Context["PriceDisP7"] = priceHasDisplay.GetValue<bool>("Price7", false) ? GetAllowLimit(bl, 1132110) : false;
            Context["PriceDisP8"] = priceHasDisplay.GetValue<bool>("Price8", false) ? GetAllowLimit(bl, 1132210) : false;
            Context["PriceDisP9"] = priceHasDisplay.GetValue<bool>("Price9", false) ? GetAllowLimit(bl, 1132310) : false;
            Context["PriceDisP10"] = priceHasDisplay.GetValue<bool>("Price10", false) ? GetAllowLimit(bl, 1132410) : false;
            Context["PriceDisP11"] = priceHasDisplay.GetValue<bool>("Price11", false) ? GetAllowLimit(bl, 1132510) : false;
            Context["PriceDisP12"] = priceHasDisplay.GetValue<bool>("Price12", false) ? GetAllowLimit(bl, 1132610) : false;
            Context["PriceDisP13"] = priceHasDisplay.GetValue<bool>("Price13", false) ? GetAllowLimit(bl, 1132710) : false;
            Context["PriceDisP14"] = priceHasDisplay.GetValue<bool>("Price14", false) ? GetAllowLimit(bl, 1132810) : false;
            Context["PriceDisP15"] = priceHasDisplay.GetValue<bool>("Price15", false) ? GetAllowLimit(bl, 1132910) : false;
            Context["PriceDisP16"] = priceHasDisplay.GetValue<bool>("Price16", false) ? GetAllowLimit(bl, 1133010) : false;
            Context["PriceDisP17"] = priceHasDisplay.GetValue<bool>("Price17", false) ? GetAllowLimit(bl, 1133110) : false;
            Context["PriceDisP18"] = priceHasDisplay.GetValue<bool>("Price18", false) ? GetAllowLimit(bl, 1133210) : false;
            Context["PriceDisP19"] = priceHasDisplay.GetValue<bool>("Price19", false) ? GetAllowLimit(bl, 1133310) : false;
            Context["PriceDisP20"] = priceHasDisplay.GetValue<bool>("Price20", false) ? GetAllowLimit(bl, 1133410) : false;
        }
        #endregion

        #region 调取商品图片
        /// <summary>
        /// 调取商品图片
        /// </summary>
        /// <param name="GoodsID"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable getGoodsGraph(string GoodsID)
        {
            // An empty or null id returns null without querying the product data.
            if (string.IsNullOrEmpty(GoodsID)) return null;
            return (new ProductInfo()).getGoodsGraph(GoodsID);
        }
        #endregion
    }

    /// <summary>
    /// Exposes lookup web methods that pass the page parameters straight to BillParentBLL and
    /// return its result unchanged. ExactKtype is the only one without NeedSyncProxy.
    /// </summary>
    [WebService(EnableSession = true)]
    [NeedLogin]
    public class CustomUtils
    {
        /// <summary>
        /// One BillParentBLL instance serves every call made on the same CustomUtils instance.
        /// </summary>
        private BillParentBLL bll = new BillParentBLL();

        [WebMethod, NeedSyncProxy]
        public IHashObject ExactPtype(IHashObject pageParam)
        {
            return bll.ExactPtype(pageParam);
        }

        [WebMethod, NeedSyncProxy]
        public IHashObject ExactBtype(IHashObject pageParam)
        {
            return bll.ExactBtype(pageParam);
        }

        [WebMethod]
        public IHashObject ExactKtype(IHashObject pageParam)
        {
            return bll.ExactKtype(pageParam);
        }

        [WebMethod, NeedSyncProxy]
        public IHashObject ExactDtype(IHashObject pageParam)
        {
            return bll.ExactDtype(pageParam);
        }

        [WebMethod, NeedSyncProxy]
        public IHashObject ExactEtype(IHashObject pageParam)
        {
            return bll.ExactEtype(pageParam);
        }

        [WebMethod, NeedSyncProxy]
        public IHashObject ExactCustom(IHashObject pageParam)
        {
            return bll.ExactCustom(pageParam);
        }


    }

    public class BPurchaseDecision : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
    /// <summary>
    /// The action page parameter picks the mode. An empty action means add, DoCopy means copy and
    /// DoModify means modify, and any other non-empty action loads the record like modify but
    /// leaves editing enabled.
    /// </summary>
    [NeedLogin]
    public class BtypeEdit : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            // A missing parameter object is replaced with an empty one, so the ContainsKey checks
            // and the copy below work.
            if (pageParams == null)
                pageParams = new HashObject();
            bool addvisible = true;
            bool Enable = true;

            string action = pageParams.ContainsKey("action") ? pageParams["action"].ToString() : "";
            // The form object starts as a copy of the page parameters. In the non-add branch the
            // loaded record is copied over it, so record fields replace same-named parameters.
            IHashObject obj = new HashObject();
            ((HashObject)pageParams).CopyTo(obj);

            if (action == "") //新增
            {
                // New units start at price level 1, zero payment terms and discount factors of 1.
                // BindPriceItems may later move PriceLvl to the first price the user is allowed to
                // use.
                obj["PriceLvl"] = 1;
                obj["PaidCircle"] = 0;
                obj["PaidDeadline"] = 0;
                obj["StatementPeriod"] = 0;
                obj["PriceTrack"] = 1;
                obj["SaleDiscount"] = 1;
                obj["PurchaseDiscount"] = 1;
            }
            else
            {
                // Any non-empty action requires a BTypeID parameter that Convert.ToInt32 can read.
                GetData(Convert.ToInt32(pageParams["BTypeID"])).CopyTo(obj);
            }

            if (action == "DoCopy")
            {
                // A copy drops the loaded id so the form carries no existing record id, and it
                // takes its code from the page parameters instead of the loaded record.
                obj.Remove("BTypeID");
                obj["BTypeCode"] = pageParams["BTypeCode"];
            }
            else if (action == "DoModify")
            {
                // In modify mode, editing is enabled only when the limit parameter converts to
                // true.
                Enable = Convert.ToBoolean(pageParams["limit"]);
            }

            NewD9Settings setting = D9DitSettingsSession.GetDitSessionValue();
            Context["Enable"] = Enable;
            Context["addvisible"] = addvisible;
            Context["PathVisible"] = action == "DoModify";
            Context["LabelStyle"] = D9Settings.LabelStyle;
            Context["AccountType"] = BLL.SysSet.ConfigData.GeteValue<int>(ConfigKey.SYS10004, 1);
            Context["obj"] = obj;
            Context["PriceItems"] = BindPriceItems(string.IsNullOrWhiteSpace(action), obj);
            // Add mode asks for custom items with id 0, because there is no record yet.
            Context["CustomItems"] = (new BtypeInfo()).QueryCustomItems(action == "" ? 0 : Convert.ToInt32(pageParams["BTypeID"]));
            Context["TaxRateDit"] = setting.TaxRateDit;
            // TaxRateFillZero carries the tax-rate setting only when zero-fill is on, and is 0
            // otherwise.
            Context["TaxRateFillZero"] = setting.IsDiscountZeroFill ? setting.TaxRateDit : 0;
        }

        /// <summary>
        /// Returns a comma-joined list of "priceid=displayname" pairs. User id 1 gets every current
        /// price. Other users get only prices 1–15 whose permission, found at index pid−1 of
        /// priceLimits, is granted. For example, pid 3 maps to 1131210 and pid 6 to 1132010.
        /// </summary>
        private string BindPriceItems(bool isadd, IHashObject data)
        {
            List<string> items = new List<string>();
            var ps = D9.BLL.PriceName.GetCurrentPrice();
            if (SessionManager.UserID != 1)
            {
                var priceLimits = new List<int> { 1131010, 1131110, 1131210, 1131310, 1131410, 1132010, 1132110, 1132210, 1132310, 1132410, 1132510, 1132610, 1132710, 1132810, 1132910 };
                var limit = BLL.Login.OperatorLimit.GetLimit(BLL.Login.OperatorLimit.LimitKey.jurID, priceLimits.ToArray());
                bool isFirst = false;
                foreach (var item in ps)
                {
                    var pid = item.GetValue<int>("priceid");
                    // Price ids outside 1–15 have no matching permission entry, so they are never
                    // offered to users other than id 1.
                    if (pid >= 1 && pid <= 15)
                    {
                        var limitKey = priceLimits[pid - 1];
                        if (limitKey > 0 && limit.GetValue<bool>(limitKey.ToString(), false))
                        {
                            items.Add(string.Format("{0}={1}"
                                , item.GetValue<int>("priceid"), item.GetValue<string>("displayname", "")));

                            // In add mode, the first permitted price in list order becomes the
                            // default PriceLvl. If no price is permitted, the default of 1 set
                            // earlier stays.
                            if ((isadd) && (!isFirst))
                            {
                                data["PriceLvl"] = pid;
                                isFirst = true;
                            }
                        }
                    }
                }
            }
            else
            {
                foreach (var item in ps)
                {
                    items.Add(string.Format("{0}={1}"
                         , item.GetValue<int>("priceid"), item.GetValue<string>("displayname", "")));
                }
            }
            return string.Join(",", items.ToArray());
        }

        private IHashObject GetData(int BTypeID)
        {
            BtypeInfo bll = new BtypeInfo();

            return bll.GetData(BTypeID);
        }

        /// <summary>
        /// The BLL's Add handles both new and existing units. A BTypeID of 0 marks a new unit,
        /// whose id is then looked up by column and table name so the operation record can point at
        /// it.
        /// </summary>
        [WebMethod]
        public IResultData Save(BtypeModel model)
        {
            BtypeInfo bll = new BtypeInfo();
            IResultData result = bll.Add(model);
            if (result.IsSuccess)
            {
                BaseOperatedRecordModel record = new BaseOperatedRecordModel();
                int btypeId = model.BTypeID == 0 ? bll.GetNewTypeID("BTypeID", "bd_Btype") : model.BTypeID;
                // IfParentClass 0 marks a unit record, while DelNode in BtypeList writes 1 for
                // category nodes.
                record.IfParentClass = 0;
                record.BaseInfoID = btypeId;
                record.OperateType = model.BTypeID == 0 ? "New" : "Modify";
                record.BaseType = "B";
                bll.WriteOperatedRecord(record);
            }
            return result;
        }

        [WebMethod, NeedSyncProxy]
        public IHashObject ExactAreaType(IHashObject pageParam)
        {
            BillParentBLL bll = new BillParentBLL();
            return bll.ExactAreaType(pageParam);
        }
    }
    /// <summary>
    /// Business-unit list page for menu 2512. It loads the "B" category tree, the first grid page,
    /// five custom column labels and the cover-import permission on top of the base permission
    /// flags.
    /// </summary>
    public class BtypeList : BasePageParent
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["UserID"] = SessionManager.UserID;

            IBaseInfo<TreeNodeManageModel> node = BaseManager.CreateInstall<TreeNodeManageModel>(BaseInfoType.TreeNodeManage);
            Context["dataTableTree"] = node.QueryData<object>("B").CustomData;

            // Passing null asks the data source for its unfiltered first page.
            Context["gridDataSource"] = btype.PageDataSource<object>(null);
            Context["typeMaxLevel"] = 5;
            Context["CoverImportLimit"] = BLL.Login.OperatorLimit.GetLimit(1133710);
            IDictionary<string, object> delValue = new Dictionary<string, object>();

            // CustomSettings fills delValue, and each entry is then copied into Context under its
            // own key.
            CustomSettings(delValue);

            foreach (var item in delValue)
            {
                Context[item.Key] = item.Value;
            }
        }
        /// <summary>
        /// Copies the posted fields onto a model by name, deletes the unit, and logs a unit-level
        /// (IfParentClass 0) delete only on success.
        /// </summary>
        [WebMethod]
        public IResultData Delete(IHashObject data)
        {
            BtypeModel model = new BtypeModel();
            StringHelper.ConvertFields<BtypeModel>(data, model);
            var result = btype.Delete(model);

            if (result.IsSuccess)
            {
                WriteOperatedRecord(model.BTypeID, "Delete", 0);
            }

            return result;
        }


        [WebMethod]
        public object GetTreeData(string baseType)
        {
            var action = BaseManager.CreateInstall<TreeNodeManageModel>(BaseInfoType.TreeNodeManage);
            return TreeView.GetNodeScriptData((ITreeNode)action.QueryData<object>(baseType).CustomData);
        }
        /// <summary>
        /// Throws when the category already holds business units, which blocks adding a
        /// subcategory. Otherwise it returns false, and it never returns true.
        /// </summary>
        [WebMethod]
        public bool CheckSon(string typeID, string baseType)
        {
            if (BLL.BaseInfo.TreeNodeManage.CheckSon(typeID, baseType))
            {
                throw new Exception("该分类下已经存在往来单位基本信息，不能添加子类");
            }
            return false;
        }

        /// <summary>
        /// Missing level and parent id default to 1, and missing base type, code and name default
        /// to empty. The typeid has no default, and a successful delete is logged as a category
        /// record (IfParentClass 1).
        /// </summary>
        [WebMethod]
        public IResultData DelNode(IHashObject obj)
        {
            TreeNodeManageModel node = new TreeNodeManageModel();
            node.BaseType = obj.GetValue<string>("baseType", string.Empty);
            node.Leveal = obj.GetValue<int>("leveal", 1);
            node.Parid = obj.GetValue<int>("parid", 1);
            node.TypeCode = obj.GetValue<string>("typecode", string.Empty);
            node.TypeName = obj.GetValue<string>("typename", string.Empty);
            node.Typeid = obj.GetValue<int>("typeid");
            var action = BaseManager.CreateInstall<TreeNodeManageModel>(BaseInfoType.TreeNodeManage);
            var result = action.Delete(node);
            if (result.IsSuccess)
            {
                WriteOperatedRecord(obj.GetValue<int>("typeid"), "Delete", 1);
            }

            return result;
        }

        /// <summary>
        /// IsOperability with 1 starts the unit and with 0 stops it. Start and Stop log their
        /// matching operation only when it succeeds.
        /// </summary>
        [WebMethod]
        public IResultData Start(int BTypeID)
        {
            var result = btype.IsOperability<int>(1, BTypeID);
            if (result.IsSuccess)
            {
                WriteOperatedRecord(BTypeID, "Start", 0);
            }

            return result;
        }

        [WebMethod]
        public IResultData Stop(int BTypeID)
        {
            var result = btype.IsOperability<int>(0, BTypeID);
            if (result.IsSuccess)
            {
                WriteOperatedRecord(BTypeID, "Stop", 0);
            }

            return result;
        }

        /// <summary>
        /// Fetches the child categories of typeid under base type "B" and casts the result Data to
        /// IList&lt;CustomNode&gt;, which throws if Data is another type.
        /// </summary>
        [WebMethod]
        public IList<CustomNode> GetChildData(long typeid)
        {
            IHashObject obj = new HashObject();
            obj["typeid"] = typeid;
            obj["basetype"] = "B";
            var action = BaseManager.CreateInstall<TreeNodeManageModel>(BaseInfoType.TreeNodeManage);
            return (IList<CustomNode>)action.QueryTypeChildData(obj).Data;
        }
        /// <summary>
        /// A P_Code of 0 inserts the returned logistics units and returns the insert's outcome. A
        /// P_Code of −1006 returns true without inserting anything, and any other code returns
        /// false.
        /// </summary>
        [WebMethod]
        public bool LogistBtype()
        {
            ApiResult result = new LogisticsDown().CallApi(new LogisticsEntity());
            if ((int)result.P_Code == 0)
            {
                return new BtypeInfo().InsertLogistBType(result.ResultData);
            }
            if ((int)result.P_Code == -1006)
            {
                return true;
            }
            return false;
        }
        protected override int GetMenuId()
        {
            //菜单ID
            return 2512; //往来单位
        }

        /// <summary>
        /// Created by a field initializer, so it exists before Initialize runs and is shared by
        /// every method on the page instance.
        /// </summary>
        IBaseInfo<BtypeModel> btype = BaseManager.CreateInstall<BtypeModel>(BaseInfoType.BtypeInfo);


        /// <summary>
        /// Writes one operation record for base type "B". IfParentClass is 0 for units and 1 for
        /// category nodes.
        /// </summary>
        private void WriteOperatedRecord(int btypeid, string OperateType, int IfParentClass)
        {
            var bll = new BtypeInfo();
            BaseOperatedRecordModel model = new BaseOperatedRecordModel() { IfParentClass = IfParentClass, BaseInfoID = btypeid, OperateType = OperateType, BaseType = "B" };
            bll.WriteOperatedRecord(model);
        }


        /// <summary>
        /// Single requires exactly one custom-item row for each CustItemID from 1 to 5, and throws
        /// otherwise. Each row adds CustNameN and ShowCustomItemN, for keys 1 to 5.
        /// </summary>
        private void CustomSettings(IDictionary<string, object> delValue)
        {
            var customLabel = new BLL.BillUtils().GetBTypeCustomItem();
            for (int i = 1; i <= 5; i++)
            {
                IHashObject item = new HashObject();
                item = customLabel.Single(r => Convert.ToInt32(r["CustItemID"]) == i);
                delValue.Add("CustName" + i.ToString(), item["CustItemName"]);
                delValue.Add("ShowCustomItem" + i.ToString(), item["IsShow"]);
            }

        }
    }
    /// <summary>
    /// Edit page for custom base data. Modify mode hides the add controls and shows the path,
    /// editing stays enabled, and the page parameters themselves are handed to the form as obj.
    /// </summary>
    [NeedLogin]
    public class CustomBaseEdit : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            if (pageParams == null)
                pageParams = new HashObject();
            bool addvisible = true;
            bool Enable = true;

            string action = pageParams.ContainsKey("action") ? pageParams["action"].ToString() : "";
            if (action == "Modify")
                addvisible = false;
            Context["Enable"] = Enable;
            Context["PathVisible"] = action == "Modify";
            Context["addvisible"] = addvisible;
            Context["LabelStyle"] = D9Settings.LabelStyle;
            Context["obj"] = pageParams;
        }

        /// <summary>
        /// Copies the posted fields onto a CustomBaseModel by name and returns the result of the
        /// BLL's Add unchanged.
        /// </summary>
        [WebMethod]
        public IResultData Save(IHashObject data)
        {
            CustomBaseModel model = new CustomBaseModel();
            StringHelper.ConvertFields<CustomBaseModel>(data, model);
            return new CustomBaseBLL().Add(model);
        }

    }
}
