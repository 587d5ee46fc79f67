/*
 * Serves bill-entry pages as an abstract page that is generic over the bill model; subclasses
 * supply the bill type and menu ID and can override the hooks for config keys, XML rework and bill
 * loading. Initialize fills the page Context for the server template, and AddClientContext for the
 * browser, in a fixed order: display settings, then the bill itself (existing or new), then system
 * config, status banner and permissions, then default warehouse, formulas and version flags.
 * BindingBill must run before RedWord and the IsNewBill write, because both read what it stores.
 * The web methods then serve the open page: saving and posting go through BillPostManager, lookups
 * go to the shared BillParentBLL instance, and other methods handle print logs and WeChat Pay.
 * Build rewrites the page XML by attaching user-defined elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using Galbenia.Web;
using D9.BLL;
using System.Xml.Linq;
using D9.Common;
using System.Xml;
using System.Data;
using D9.Interface.BLL;
using StructureMap;
using D9.Interface.Model;
using D9.Model.Bill;
using D9.BLL.SysSet;
using D9.Model;
using D9.ImportOCX.Bill;
using Galbenia.Task;
using D9.BLL.Bill;
using System.Security.Cryptography.X509Certificates;
using WeiXinGraspSdk;
using System.Reflection;
using D9.BLL.SysConfig;
using D9.BLL.Login;
using OperatorLimit = D9.BLL.Login.OperatorLimit;
using D9.SysSet;
using D9.BLL.BaseInfo;
using D9.BLL.BaseInfo.Attachment;
using D9.SQLMapper;
using D9.Model.BaseInfo;
using System.Data.SqlClient;
using NPOI.SS.Formula.Functions;
using Dapper;
using System.IO;

namespace D9.Bill
{
    /// <summary>
    /// 单据功能页父类
    /// </summary>
    /// <typeparam name="Tbillmodel"></typeparam>
    [NeedLogin]
    public abstract class BillPageParent<Tbillmodel> : Page, IBillCs, IDynamicGspxConfig where Tbillmodel : D9.Interface.Model.IModel
    {
        /// <summary>
        /// 绑定单据数据的Key
        /// </summary>
        private const string BillBindKeyName = "bill";

        /// <summary>
        /// 绑定系统配置参数的Key
        /// </summary>
        private const string BillSySConfigKeyName = "SysConfig";

        /// <summary>
        /// 绑定权限的key
        /// </summary>
        private const string LimitKeyName = "Limits";

        /// <summary>
        /// 是否新单据
        /// </summary>
        private bool IsNewBill;
        

        /// <summary>
        /// Bll层
        /// </summary>
        D9.BLL.Bill.BillParentBLL bll = new BLL.Bill.BillParentBLL();
        /// <summary>
        /// Attachment business object; in this class it is used only by RemoveAttachmentById.
        /// </summary>
        D9.BLL.BaseInfo.Attachment.AttachmentBLL attrbll = new D9.BLL.BaseInfo.Attachment.AttachmentBLL();

        /// <summary>
        /// 获取单据类型
        /// </summary>
        /// <returns></returns>
        public abstract D9.Model.Bill.BillType GetBillType();

        /// <summary>
        /// 获取菜单来源
        /// </summary>
        /// <returns></returns>
        protected abstract int GetMenuId();

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            // The base page is initialized first; every step below writes into the Context it
            // prepares.
            base.Initialize();
            // Display defaults and decimal settings go into Context before the bill is bound, so
            // the template has them whatever path BindingBill takes.
            DefaultSetttings();
            // Sets Context["bill"] and the IsNewBill field; RedWord on the next lines and the
            // IsNewBill write depend on both, so this call must stay ahead of them.
            BindingBill();//单据初始数据
            BindSysConfig();
            // Reads back the bill object that BindingBill just stored, so the status banner
            // reflects the loaded or new bill.
            RedWord(Context[BillBindKeyName] as IHashObject);
            BindLimit();
            Context["IsNewBill"] = IsNewBill;

            //默认仓库信息填充          
            IHashObject WhsInfo = GetDefaultStock();//获取默认仓库信息
            // The default warehouse goes to the client only for a new bill. A saved bill keeps its
            // own warehouse, and so does a copied bill, because IsNewBill stays false on the copy
            // path.
            if (WhsInfo != null && IsNewBill)
            {
                AddClientContext("DefaultStockName", WhsInfo.GetValue("WhsName", string.Empty), true); //客户端加上客户端标记
                AddClientContext("DefaultStockID", WhsInfo.GetValue("WhsID", 0), true); //客户端加上客户端标记
            }

            //报表公式信息
            IHashObject Formula = GetFormula((int)this.GetBillType());
            // Sends the map of detail column to formula text for this bill type, as built by
            // GetFormula.
            AddClientContext("formula", Formula, true);

            // Picks the client number type for quantities: "Float" lets negatives in when the
            // config allows them, and "PositiveFloat" keeps them out.
            Context["SaleNumberType"] = D9.BLL.SysSet.ConfigData.GeteValue<bool>(ConfigKey.AllowSaleNegativeNum) ? "Float" : "PositiveFloat";
            Context["BuyNumberType"] = D9.BLL.SysSet.ConfigData.GeteValue<bool>(ConfigKey.AllowBuyNegativeNum) ? "Float" : "PositiveFloat";

            //单据修改痕迹
            var otherCfg = new AboutSoftBLL().getOtherCfg(SessionManager.ConnectionString);
            // DataTable.Select filters the other-config table by name; an empty array means the
            // setting was never stored.
            var configDR = otherCfg.Select("CfgName='IsWriteBillLog'");

            // True only when the row exists and its CfgValue parses to 1. A missing row gives
            // false, and a value that is not a number makes int.Parse throw.
            AddClientContext("IsWriteBillLog", ((configDR.Length > 0 ? (int.Parse(configDR[0]["CfgValue"].ToString()) == 1 ? 1 : 0) : 0) == 1), true);
            // A single permission check by limit ID, passed to the client as a boolean.
            AddClientContext("IsModifyPost", D9.BLL.Login.OperatorLimit.GetLimit(1712410), true);

            D9ZTInfoModel ztInfo = LoginHelper.GetD9ZtInfo(SessionManager.ConnectionString);
            // VersionCategory is parsed as an integer here. "2" gives IsBaseVersion true and
            // BillPageVersion true, "1" gives false and true, and "0" gives false for both.
            Context["IsBaseVersion"] = int.Parse(ztInfo.VersionCategory) > 1;
            Context["BillPageVersion"] = int.Parse(ztInfo.VersionCategory) != 0;
            // User ID 1 is treated as holding every right, here and throughout the class, so grid
            // configuration is open to that user regardless of the limit.
            Context["IsCanConfigGrid"] = (SessionManager.GetLoginUser().UserId == 1 || OperatorLimit.GetLimit(1712210));
        }

        /// <summary>
        /// 设置状态样式
        /// </summary>
        /// <param name="data"></param>
        protected void RedWord(IHashObject data)
        {
            // Context keys used for the status flag and for the HTML banner shown on the page.
            const string RedKey = "Red";
            const string RedWord = "RedWord";
            string warning = "";
            int red = 0;
            // Without a Red key the bill counts as normal: red stays 0 and only the posted check
            // below can set a banner.
            if (data.ContainsKey(RedKey))
            {
                // The value goes through ToString first, so both a numeric 1 and the text "1" are
                // accepted.
                red = Convert.ToInt32(data[RedKey].ToString());
                if (red == 1)
                {
                    // Red 1 gives a blue banner saying the bill has been reversed by a red-ink
                    // bill.
                    warning = "<font size=4 color=blue face=黑体><STRONG>已被红字反冲！</STRONG></font>";
                }
                else if (red == 2)
                {
                    // Red 2 gives a red banner marking the bill itself as a red-ink reversal bill.
                    warning = "<font size=4 color=red face=黑体><STRONG>红字反冲单！</STRONG></font>";
                }
            }
            // The posted banner appears only when no red banner was chosen and IsDraft is false.
            // bool.Parse needs the text "True" or "False", which a bool value produces through
            // ToString.
            if (warning == "" && data.ContainsKey("IsDraft") && !bool.Parse(data["IsDraft"].ToString()))
            {

                warning = "<font size=4 color=red face=黑体><STRONG>已过账！</STRONG></font>";

            }

            // Both keys are always written, even as 0 and an empty string, so the template never
            // finds them missing.
            Context[RedKey] = red;
            Context[RedWord] = warning;

        }

        /// <summary>
        /// 默认设置
        /// </summary>
        private void DefaultSetttings()
        {
            // Decimal places and zero-fill flags for the current session, used for the *Dit and
            // Decimal* keys below.
            D9.Common.NewD9Settings newd9Settings = D9DitSettingsSession.GetDitSessionValue();
            IDictionary<string, object> delValue = new Dictionary<string, object>();
            // One value, 24, serves as both the visible row count and the pager page size.
            int helpList = 24;
            // The width starts from GetDefaultWidth and can only grow, using the browser widths
            // sent in the request header.
            delValue.Add("DefaultWidth", GetClientWidth(GetDefaultWidth()));
            // 700 is the fallback height passed to the context helper.
            delValue.Add("DefaultHeight", Context.GetClientHeight(700));
            delValue.Add("DisplayRowCount", helpList);
            delValue.Add("PagerPageSize", helpList);
            delValue.Add("LabelStyle", D9Settings.LabelStyle);
            delValue.Add("PriceDit", newd9Settings.PriceDit);
            delValue.Add("QtyDit", newd9Settings.QtyDit);
            delValue.Add("TotalDit", newd9Settings.TotalDit);
            delValue.Add("DiscountDit", newd9Settings.DiscountDit);
            delValue.Add("TaxRateDit", newd9Settings.TaxRateDit);

            delValue.Add("Ppt1Caption", D9.BLL.SysSet.ConfigData.GeteValue<string>(ConfigKey.PropertyOneName, "属性一"));
            delValue.Add("Ppt2Caption", D9.BLL.SysSet.ConfigData.GeteValue<string>(ConfigKey.PropertyTwoName, "属性二"));
            delValue.Add("PropertyM", D9.BLL.SysSet.ConfigData.GeteValue<int>(ConfigKey.PropertyM, 0));
            delValue.Add("HasWhsPt", D9.BLL.SysSet.ConfigData.GeteValue<int>(ConfigKey.HasWhsPt, 0));
            delValue.Add("MaxRowCount", 500);
            // The Decimal* keys carry the digit count only when zero-fill is on, and 0 otherwise.
            // For example, IsQtyZeroFill true with QtyDit 2 gives DecimalQtyDit 2, and with the
            // flag off it gives 0.
            delValue.Add("DecimalTotalDit", newd9Settings.IsTotalZeroFill ? newd9Settings.TotalDit : 0);
            delValue.Add("DecimalQtyDit", newd9Settings.IsQtyZeroFill ? newd9Settings.QtyDit : 0);
            delValue.Add("DecimalPriceDit", newd9Settings.IsPriceZeroFill ? newd9Settings.PriceDit : 0);
            delValue.Add("DecimalDiscountDit", newd9Settings.IsDiscountZeroFill ? newd9Settings.DiscountDit : 0);
            delValue.Add("DecimalTaxRateDit", newd9Settings.IsTaxRateZeroFill ? newd9Settings.TaxRateDit : 0);

            // Adds CustName1..5 and ShowCustomItem1..5. Dictionary.Add throws on a repeated key,
            // so those keys must not already be in the dictionary.
            CustomSettings(delValue);

            //绑定到前端Context
            foreach (var item in delValue)
            {
                // Each collected setting becomes its own Context key of the same name.
                Context[item.Key] = item.Value;
            }
        }

        /// <summary>
        /// 重处理XML
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        protected virtual XDocument RehandlingXml(string xml)
        {
            // The default just parses the text. Overrides can reshape the document, and Build
            // sends the raw XML unchanged when an override returns null.
            return XDocument.Parse(xml.ToString());
        }

        /// <summary>
        /// 默认单据宽度
        /// </summary>
        /// <returns></returns>
        protected virtual int GetDefaultWidth()
        {
            // Base width in pixels; GetClientWidth raises it to the client width on wide windows.
            return 1100;
        }    

        /// <summary>
        /// 删除附件
        /// </summary>
        /// <param name="attrId">附件ID</param>
        [WebMethod]
        public void RemoveAttachmentById(string attrId)
        {
            // The ID string is passed unchanged to the attachment business layer.
            attrbll.DeleteAttachmentByIDs(attrId);
        }


        #region 单据使用数据

        /// <summary>
        /// 自定义设置
        /// </summary>
        /// <param name="delValue"></param>
        private void CustomSettings(IDictionary<string, object> delValue)
        {
            // Goods custom item rows; the loop below reads the name and the show flag of items 1
            // to 5.
            IHashObjectList custItemInfo = new BillUtils().GetGoodsCustomItem();
            // Exactly five custom items are published, numbered 1 to 5, as CustName1..5 and
            // ShowCustomItem1..5.
            for (int i = 1; i <= 5; i++)
            {
                IHashObject custItem = new HashObject();
                // Single throws if no row, or more than one row, has this CustItemID, so the list
                // must hold exactly one row for each ID from 1 to 5.
                custItem = custItemInfo.Single(r => Convert.ToInt32(r["CustItemID"]) == i);
                delValue.Add("CustName" + i.ToString(), custItem["CustItemName"]);
                delValue.Add("ShowCustomItem" + i.ToString(), custItem["IsShow"]);
            }
        }

        /// <summary>
        /// 获取客户端宽度
        /// </summary>
        /// <param name="defaultWidth"></param>
        /// <returns></returns>
        private int GetClientWidth(int defaultWidth)
        {
            int WindowWidth = 0;
            int ClientWidth = 0;
            int Found = 0;
            // Only the first value of the X-GalbeniaAjax header is used, split on commas into
            // entries such as WindowWidth=… and ClientWidth=….
            string[] WindowWidthAndClientWidthList = HttpContext.Request.Headers.GetValues("X-GalbeniaAjax");
            if (WindowWidthAndClientWidthList != null && WindowWidthAndClientWidthList.Length > 0)
            {
                WindowWidthAndClientWidthList = WindowWidthAndClientWidthList[0].Split(',');
            }
            if (WindowWidthAndClientWidthList != null)
            {
                // The scan runs from the last entry backwards, so later entries win. It stops once
                // two valid widths have been taken.
                for (int i = WindowWidthAndClientWidthList.Length - 1; i >= 0; i--)
                {
                    string item = WindowWidthAndClientWidthList[i].Trim();
                    if (item.StartsWith("WindowWidth=") ||
                        item.StartsWith("ClientWidth="))
                    {
                        bool IsWindowWidth = item.StartsWith("WindowWidth=");
                        int itemWidth;
                        // Both prefixes are 12 characters long, so Substring(12) yields the
                        // number. Only values from 101 to 10239 count as valid.
                        if (int.TryParse(item.Substring(12), out itemWidth)
                            && itemWidth > 100 && itemWidth < 1024 * 10)
                        {
                            if (IsWindowWidth)
                            {
                                WindowWidth = itemWidth;
                            }
                            else
                            {
                                ClientWidth = itemWidth;
                            }
                            Found += 1;
                        }
                        // Found counts valid entries of either kind, so two valid entries of the
                        // same kind also end the scan.
                        if (Found == 2)
                        {
                            break;
                        }
                    }
                }
                // The client width is used only when the window is wider than 1024. For example,
                // "WindowWidth=1280,ClientWidth=1200" with default 1100 gives 1200. With
                // WindowWidth=1000 the default 1100 stays, and a client width below the default
                // never shrinks it.
                if (WindowWidth > 1024 && ClientWidth > 0)
                {
                    defaultWidth = defaultWidth > ClientWidth ? defaultWidth : ClientWidth;
                }
            }
            return defaultWidth;
        }

        /// <summary>
        /// 系统配置信息
        /// </summary>
        private void BindSysConfig()
        {
            // Collects the configured values into one object, which is stored under the
            // "SysConfig" Context key at the end.
            IHashObject SysConfig = new HashObject();
            IList<ConfigKey> configList = new List<ConfigKey>();
            bool isBindContext = true;
            // A virtual hook fills the key list. An override can also set isBindContext to false,
            // so the values are taken from Context entries it has already written instead of being
            // read from the config store.
            this.SysConfig(ref configList, ref isBindContext);
            ConfigKey configKey;
            string skeyName;
            for (int i = 0; i < configList.Count; i++)
            {
                configKey = configList[i];
                // The enum member name is the Context key, for example ConfigKey.VerifyMonth
                // becomes "VerifyMonth".
                skeyName = Enum.GetName(typeof(ConfigKey), configKey);
                if (isBindContext)
                {
                    Context[skeyName] = D9.BLL.SysSet.ConfigData.GeteValue(configKey);
                }
                // When binding is off, this copies whatever Context already holds under that name,
                // which may be null if nothing set it.
                SysConfig[skeyName] = Context[skeyName];
            }

            //{获取版本类型和NoLogo是否显示Format自定义按钮逻辑
            D9ZTInfoModel ztInfo = LoginHelper.GetD9ZtInfo(SessionManager.ConnectionString);
            // The Format button shows only when the config value is 1 and VersionCategory is
            // exactly the text "2".
            Context["ShowFormat"] = D9.BLL.SysSet.ConfigData.GeteValue<int>(ConfigKey.NoLogoNotShowFormat) == 1 && ztInfo.VersionCategory == "2";

            // UseTax is fixed at 0 in both places. Tax use is carried by UseSaleTax and UseBuyTax
            // below instead.
            SysConfig["UseTax"] = 0;
            AddClientContext("VersionCategory", ztInfo.VersionCategory, true);
            Context["UseTax"] = 0;

            SysConfig["UseSaleTax"] = D9.BLL.SysSet.ConfigData.GeteValue<bool>(ConfigKey.UseTax_SaleNew);
            Context["UseSaleTax"] = D9.BLL.SysSet.ConfigData.GeteValue<bool>(ConfigKey.UseTax_SaleNew);

            SysConfig["UseBuyTax"] = D9.BLL.SysSet.ConfigData.GeteValue<bool>(ConfigKey.UseTax_BuyNew);
            Context["UseBuyTax"] = D9.BLL.SysSet.ConfigData.GeteValue<bool>(ConfigKey.UseTax_BuyNew);

            //新增其他配置 价格计算规则
            SysConfigBLL sysConfigBLL = new SysConfigBLL();
            //拿单据价格计算方式
            SysConfig["PriceCalculate"] = sysConfigBLL.GetSS_OtherCfgValue("PriceCalculate");

            // Print settings for this bill type. When no row comes back, the print keys are left
            // out of SysConfig.
            IHashObject pmodel = GetBillPrintSetInfo((int)this.GetBillType());

            if (pmodel != null)
            {
                SysConfig["newbillprint"] = pmodel["NewStatusPrint"];
                SysConfig["SaveAllowPrint"] = pmodel["SaveStatusPrint"];
                SysConfig["PostAllowPrint"] = pmodel["PostStatusPrint"];
                SysConfig["PostTipPrint"] = pmodel["AfterPostPrint"];
                SysConfig["SaveTipPrint"] = pmodel["AfterSavePrint"];
            }
            // The client reads the whole object under the "SysConfig" key, while each entry from
            // the list above also has its own Context key.
            Context[BillSySConfigKeyName] = SysConfig;
        }  

        /// <summary>
        /// 参数获取
        /// </summary>
        /// <param name="configList"></param>
        /// <param name="isBindContext"></param>
        protected virtual void SysConfig(ref IList<ConfigKey> configList, ref bool isBindContext)
        {
            // The default key list. An override that wants these keys as well has to call this
            // base method, because BindSysConfig publishes only the keys in the list.
            configList.Add(ConfigKey.VerifyMonth);
            configList.Add(ConfigKey.BillCodeAllowLen);
            configList.Add(ConfigKey.NoLogoNotShowFormat);//Nologo配置是否显示formart
            configList.Add(ConfigKey.AppendUnsubmittedGoods);
            configList.Add(ConfigKey.AppendWaitVerifyBuyBill);
            configList.Add(ConfigKey.AllowMultipleBarCode);
            configList.Add(ConfigKey.AllowSaveBillNoStock);
            configList.Add(ConfigKey.SalePriceUseZero);
            configList.Add(ConfigKey.SalePriceUseGoodsDefault);
            configList.Add(ConfigKey.AppendWaitVerifySaleBill);
            configList.Add(ConfigKey.AppendCheckStockGoods);
            configList.Add(ConfigKey.LastPriceEqulZero);
            configList.Add(ConfigKey.AllowSavePrintCheck);
            configList.Add(ConfigKey.AutoPostBillAndCreateRedBill);
            configList.Add(ConfigKey.AutoAddNewGoods);

            configList.Add(ConfigKey.AllowSavePrintNewBill);
            configList.Add(ConfigKey.UseBaseTable);

            configList.Add(ConfigKey.AutoWriteTax);

            configList.Add(ConfigKey.SevenBarcodeKeyLength);

            configList.Add(ConfigKey.BillMust);

            configList.Add(ConfigKey.MustReceAndPay);

            configList.Add(ConfigKey.SaleAddQty);

            configList.Add(ConfigKey.BuyAddQty);
            configList.Add(ConfigKey.BuyAddQty1);
            configList.Add(ConfigKey.BuyAddQty2);
            configList.Add(ConfigKey.BuyAddQty3);
            configList.Add(ConfigKey.BuyAddQty4);
            configList.Add(ConfigKey.BuyAddQty5);
            configList.Add(ConfigKey.BuyAddQty6);
            configList.Add(ConfigKey.BuyAddQty7);
            configList.Add(ConfigKey.BuyAddQty8);
            configList.Add(ConfigKey.BuyAddQty9);
            configList.Add(ConfigKey.BuyAddQty10);
            configList.Add(ConfigKey.BuyAddQty11);
            configList.Add(ConfigKey.IsDraftBillShowCost);//拿草稿单是否显示成本价
            configList.Add(ConfigKey.AfuAble);//是否记录账套原币等价信息           
            configList.Add(ConfigKey.Point);//核算点          
        }

        /// <summary>
        /// 权限设置
        /// </summary>
        protected virtual void BindLimit()
        {
            // Permissions are published twice: each one as its own Context key, and all together
            // under the "Limits" object.
            IHashObject limitData = new HashObject();
            IList<IHashObject> iList = new List<IHashObject>();
            // The list is filled in by menu ID, so the entries depend on the menu returned by the
            // subclass.
            GetBillLimits(ref iList, this.GetMenuId());
            foreach (IHashObject item in iList)
            {
                string limitName = item.GetValue<string>("LimitName");
                // The limit name becomes the Context key and its boolean the value, for example
                // Context["Save"] = true.
                Context[limitName] = item.GetValue<bool>("Limit");
                limitData[limitName] = Context[limitName];
            }
            Context[LimitKeyName] = limitData;
            // Print log querying is open to user 1 or to holders of the matching limit.
            AddClientContext("IsQueryPringLog", (SessionManager.GetLoginUser().UserId == 1) || OperatorLimit.GetLimit(1712010), true);
        }

        /// <summary>
        /// 绑定参数
        /// </summary>
        /// <param name="iList"></param>
        /// <param name="menuID"></param>
        private void GetBillLimits(ref IList<IHashObject> iList, int menuID)
        {

            // User 1 gets all eight named rights set to true, with no lookup.
            if (SessionManager.GetLoginUser().UserId == 1)
            {
                iList.Add(GetLimitObj("View", true)); // 1710210
                iList.Add(GetLimitObj("Edit", true)); // 1710310
                iList.Add(GetLimitObj("Save", true)); // 1710610
                iList.Add(GetLimitObj("Pos", true)); // 1711010
                iList.Add(GetLimitObj("Print", true));  //1711110
                iList.Add(GetLimitObj("ModifyDate", true));
                iList.Add(GetLimitObj("GiftLimit", true));
                iList.Add(GetLimitObj("CostLimit", true));
            }
            else
            {
                // Fetches the limit keys the user holds under this menu; only the keys are read,
                // not their values.
                string[] keys = OperatorLimit.GetLimit(OperatorLimit.LimitKey.MenuID, menuID).Keys.ToArray();
                // Five placeholders set to false at fixed positions 0 to 4. The switch below
                // replaces them by index, so this order must match the case order.
                iList.Add(GetLimitObj("View", false)); // 1710210
                iList.Add(GetLimitObj("Edit", false)); // 1710310
                iList.Add(GetLimitObj("Save", false)); // 1710610
                iList.Add(GetLimitObj("Pos", false)); // 1711010
                iList.Add(GetLimitObj("Print", false));  //1711110
                D9.ApiUtils.Utils.ApiLogs.Debug("menuID:" + menuID);
                D9.ApiUtils.Utils.ApiLogs.Debug("menuID:" + SessionManager.GetLoginUser().UserId);
                D9.ApiUtils.Utils.ApiLogs.Debug("权限Key:" + keys.Length);
                foreach (var item in keys)
                {
                    D9.ApiUtils.Utils.ApiLogs.Debug("权限Key:" + item);
                    // The part after the fifth character picks the right. For example, a key
                    // ending "12" after a five-character prefix sets Save at index 2, and unknown
                    // suffixes are ignored. A key shorter than five characters would make
                    // Substring throw.
                    switch (item.Substring(5)) //前面5位是menuID，后面是权限ID
                    {
                        case "10":
                            iList[0] = GetLimitObj("View", true); // 1710210
                            break;
                        case "11":
                            iList[1] = GetLimitObj("Edit", true); // 1710310
                            break;
                        case "12":
                            iList[2] = GetLimitObj("Save", true); // 1710610
                            break;
                        case "13":
                            iList[3] = GetLimitObj("Pos", true); // 1711010
                            break;
                        case "14":
                            iList[4] = GetLimitObj("Print", true);  //1711110
                            break;
                        default:
                            break;
                    }
                }
                // The last three rights are appended after the switch, at positions 5 to 7, under
                // the same names as in the user 1 branch.
                iList.Add(GetLimitObj("ModifyDate", D9.BLL.Login.OperatorLimit.GetLimit(1710510)));//1710510
                iList.Add(GetLimitObj("GiftLimit", D9.BLL.Login.OperatorLimit.GetLimit(1710810)));//1710810
                iList.Add(GetLimitObj("CostLimit", D9.BLL.Login.OperatorLimit.GetLimit(1131610)));//1131610
            }
        }


        /// <summary>
        /// 设置权限
        /// </summary>
        /// <param name="limitName"></param>
        /// <param name="limit"></param>
        /// <returns></returns>
        public IHashObject GetLimitObj(string limitName, bool limit)
        {
            // Builds the name/flag pair that BindLimit reads through the LimitName and Limit keys.
            HashObject limitObj = new HashObject();
            limitObj["LimitName"] = limitName;
            limitObj["Limit"] = limit;
            return limitObj;
        }

        /// <summary>
        /// Loads an existing bill or builds a new one, stores it under the "bill" Context key, sets
        /// IsNewBill, and publishes the cost, panel and code-edit flags that depend on the bill.
        /// </summary>
        private void BindingBill()
        {
            IHashObject viewData = new HashObject();

            // A positive BillNo from the page parameters means an existing bill; 0 means a new
            // one.
            long billno = GetBillNo();

            if (billno > 0)
            {
                viewData["IsNewBill"] = false;
                IsNewBill = false;
                // The loaded data replaces viewData as a whole, so only keys produced by LoadBill
                // remain.
                viewData = LoadBill(billno).Data as IHashObject;
                // Copy mode turns the loaded bill into a new draft. NewBillInitData overwrites the
                // number, code, date, creator, status flags and, if one exists, the warehouse,
                // while IsNewBill stays false.
                if (pageParams.ContainsKey("Type") && pageParams["Type"].ToString() == "Copy")
                {
                    NewBillInitData(viewData);
                    //关联单据ID不能为0
                    foreach (HashObject item in viewData["Details"] as HashObjectList)
                    {
                        
                        if (item.ContainsKey("DID"))
                        {
                            // DID is reset to "0" on every detail row, so no copied row keeps its
                            // link to the source row.
                            item["DID"] = "0";
                        }
                        //采购订单和销售订单加入RLeftQty值
                        if (viewData["BillType"].ToString() == "301" || viewData["BillType"].ToString() == "309")
                        {
                            // For bill types 301 and 309, InspectQty is removed from each copied
                            // row.
                            item.Remove("InspectQty");
                        }
                        //销售订单加入RLeftQty值
                        if (item.ContainsKey("VerifyQty"))
                        {
                            // Verified quantities start again from zero, with the status shown as
                            // "×", so the copy carries no verification progress.
                            item["VerifyQty"] = 0;
                            item["VerifyStatus"] = "×";
                        }
                    }
                }
                // Normalizes IsInvoice for sale bill types; it does nothing for other types.
                LoadNeedInvoiceR(viewData);
            }
            else
            {
                // A new bill comes from the NewBill web method, so the page starts with the same
                // data that a later client call to NewBill would return.
                viewData = NewBill().Data as IHashObject;
                viewData["IsNewBill"] = true;
                IsNewBill = true;
            }

            Context[BillBindKeyName] = viewData;

            // BillShowCost ignores the draft config, unlike ShowCost below.
            Context["BillShowCost"] = (SessionManager.GetLoginUser().UserId == 1) || OperatorLimit.GetLimit(1131610);


            // The value is parsed with Int32.Parse, so the stored setting must be numeric.
            var otherInfo = new SysConfigBLL().GetSS_OtherCfgValue("IsDraftBillShowCost");
            //其他配置：草稿单据是否显示成本，开启配置之后草稿单可以查看成本
            if (Int32.Parse(otherInfo) == 1)
            {
                // With the setting on, a draft bill shows cost to every user; posted bills still
                // need user 1 or the cost limit.
                Context["ShowCost"] = (SessionManager.GetLoginUser().UserId == 1)
                                          || (viewData.ContainsKey("IsDraft") && Convert.ToBoolean(viewData["IsDraft"]))
                                          || OperatorLimit.GetLimit(1131610);
            }
            else
            {
                Context["ShowCost"] = (SessionManager.GetLoginUser().UserId == 1) || OperatorLimit.GetLimit(1131610);
            }

            // IsDraft may be a bool or a number. Convert.ToInt32 maps false to 0, so IsPosted is
            // true for false or 0, and false when the key is missing.
            Context["IsPosted"] = viewData.ContainsKey("IsDraft") && Convert.ToInt32(viewData["IsDraft"]) == 0;

            // IsOS is written only for these five bill types; for all other types the Context key
            // is never set.
            if (Convert.ToInt32(viewData["BillType"]) == (int)BillType.受托加工单 ||
                Convert.ToInt32(viewData["BillType"]) == (int)BillType.受托加工验收单 ||
                Convert.ToInt32(viewData["BillType"]) == (int)BillType.受托加工领料单 ||
                Convert.ToInt32(viewData["BillType"]) == (int)BillType.材料出库单 ||
                Convert.ToInt32(viewData["BillType"]) == (int)BillType.金料回收单)
            {
                Context["IsOS"] = (Convert.ToInt32(viewData["IsOS"]) == 1);
            }

            Context["PriceItems"] = bll.GetPriceSource();
            // Each lookup panel opens for user 1 or for holders of that panel's limit.
            Context["ptypeDetailsLimit"] = (SessionManager.GetLoginUser().UserId == 1) || OperatorLimit.GetLimit(1810110);
            Context["stockDistributionLimit"] = (SessionManager.GetLoginUser().UserId == 1) || OperatorLimit.GetLimit(1810210);
            Context["monthSaleStatusLimit"] = (SessionManager.GetLoginUser().UserId == 1) || OperatorLimit.GetLimit(1810310);
            Context["previewLimit"] = (SessionManager.GetLoginUser().UserId == 1) || OperatorLimit.GetLimit(1810410);
            Context["btypeDetailsLimit"] = (SessionManager.GetLoginUser().UserId == 1) || OperatorLimit.GetLimit(1810010);

            Context["SerialNoMgt"] = D9.BLL.SysSet.ConfigData.GeteValue<bool>(ConfigKey.UseGoodsSerialNo);
            AddClientContext("SerialNoMgt", D9.BLL.SysSet.ConfigData.GeteValue<bool>(ConfigKey.UseGoodsSerialNo), true);

            Context["UseBtypeCode"] = D9.BLL.SysSet.ConfigData.GeteValue<bool>(ConfigKey.AllowBTypeCode);
            Context["UsePtypeQuery"] = D9.BLL.SysSet.ConfigData.GeteValue<bool>(ConfigKey.DafaultPTypeQuery);

            // The bill code can be edited only when this bill type allows it and the bill is still
            // a draft, meaning IsDraft is nonzero or true.
            AddClientContext("IsBillCodeCanModify", (bll.GetBillCodeAllowModify(viewData["BillType"].ToString()) && (viewData.ContainsKey("IsDraft") && Convert.ToInt32(viewData["IsDraft"]) != 0)), true);
            Context["IsBillUseMultiWhs"] = bll.GetBillUseMultiWhs(viewData["BillType"].ToString());
            AddClientContext("IsBillUseMultiWhs", bll.GetBillUseMultiWhs(viewData["BillType"].ToString()), true);

            //入库单据是否录入批号
            var cfg = new AboutSoftBLL().getOtherCfg(SessionManager.ConnectionString);
            var dr = cfg.Select("CfgName='IsEntryBillAutoBatchNo'");
            // Unlike IsWriteBillLog, a missing row defaults to true here. A stored 0 gives false
            // and a stored 1 gives true.
            Context["IsEntryBillAutoBatchNo"] = ((dr.Length > 0 ? (int.Parse(dr[0]["CfgValue"].ToString()) == 1 ? 1 : 0) : 1) == 1);
        }
        /// <summary>
        /// Returns BillNo from the page parameters when it is positive. A missing parameter set, a
        /// missing key, or a value of zero or below all give 0. A non-numeric value makes
        /// Convert.ToInt64 throw.
        /// </summary>
        private long GetBillNo()
        {
            if (pageParams == null)
            {
                return 0;
            }
            else if (!pageParams.ContainsKey("BillNo"))
            {
                return 0;
            }
            else
            {
                object value = 0;
                if (pageParams.TryGetValue("BillNo", out value))
                {
                    if (Convert.ToInt64(value) <= 0)
                    {
                        return 0;
                    }
                    else
                    {
                        return Convert.ToInt64(value);
                    }
                }
                else
                {
                    return 0;
                }
            }
        }      

        /// <summary>
        /// 新建单据
        /// </summary>
        [WebMethod]
        public virtual IResultData NewBill()
        {
            // The result object comes from the StructureMap container instead of being constructed
            // directly.
            IResultData resultData = ObjectFactory.GetInstance<IResultData>();
            IHashObject viewData = new HashObject();
            // Fills the defaults first, then normalizes IsInvoice, matching the existing-bill
            // path.
            NewBillInitData(viewData);
            LoadNeedInvoiceR(viewData);
            resultData.Data = viewData;
            return resultData;
        }

        /// <summary>
        /// 获取单据编号
        /// </summary>
        /// <param name="billdate"></param>
        /// <param name="isHasError">true 抛错误</param>
        /// <returns></returns>
        [WebMethod]
        public string GetBillCode(string billdate, bool isHasError)
        {
            // Builds the minimal bill object, with type and date, that the business layer numbers
            // from.
            IHashObject billInfo = new HashObject();
            var billType = this.GetBillType();
            billInfo["BillType"] = (int)billType;
            billInfo["BillDate"] = billdate;
            if (isHasError)
            {
                // Type 3 asks the database to throw on a duplicate code instead of returning one.
                billInfo["Type"] = 3;//让数据库抛出编号重复异常
            }
            // The code is the enum field text for the bill type followed by the number from the
            // business layer; NewBillInitData builds BillCode the same way.
            return EnumDescription.GetFieldText(billType) + bll.GetBillCode(billInfo);
        }

        /// <summary>
        /// 新单基本数据填充 -- 单据使用数据
        /// </summary>
        /// <param name="bill"></param>
        protected virtual void NewBillInitData(IHashObject bill)
        {
            // Creator data is taken from the current session.
            bill["CreatorName"] = SessionManager.UserName;
            bill["CreatorID"] = SessionManager.UserID;
            DateTime billDate = DateTime.Now;
            // When BillDateUseServerDate is "1" and the time of day is past the
            // ServerDateOfProcessDay cut-off, the bill is dated the next day. For example, with a
            // cut-off of 18:00:00, 19:30 gives tomorrow and 17:00 gives today.
            if (D9.BLL.SysSet.ConfigData.GeteValue(ConfigKey.BillDateUseServerDate).ToString() == "1"
                && TimeSpan.Parse(D9.BLL.SysSet.ConfigData.GeteValue(ConfigKey.ServerDateOfProcessDay).ToString()) < billDate.TimeOfDay)
            {
                billDate = billDate.AddDays(1);
            }
            // Only the date part is kept.
            bill["BillDate"] = billDate.Date;
            // BillNo 0 marks an unsaved bill; GetBillNo likewise treats 0 as a new bill.
            bill["BillNo"] = 0;
            BillType billType = this.GetBillType();
            bill["BillType"] = (int)billType;
            // BillType and BillDate are set just above, before this call, matching the two keys
            // that the GetBillCode web method builds for the same business call.
            bill["BillCode"] = EnumDescription.GetFieldText(billType) + bll.GetBillCode(bill);
            // A new bill starts as a draft with no red-ink state and no IsOS flag, and AuditStatus
            // is 2.
            bill["IsDraft"] = true;
            bill["Red"] = 0;
            bill["IsOS"] = 0;
            bill["AuditStatus"] = 2;
            IHashObject stockinfo = GetDefaultStock();
            // The warehouse is filled only when the user has a default warehouse.
            if (stockinfo != null)
            {
                bill["WhsID"] = stockinfo.GetValue<int>("WhsID", 0);
                bill["WhsName"] = stockinfo.GetValue<string>("WhsName", "");
            }
        }

        /// <summary>
        /// 获取指定单据的BillNo，垫单据类型，上一页下一页等信息。
        /// </summary>
        /// <param name="BillType">单据类型</param>
        /// <param name="PageType">页类型</param>
        /// <param name="NowBillNo">当前单据的BillNO</param>
        /// <returns></returns>
        [WebMethod]
        public long GetPageBillNo(int BillType, int PageType, long NowBillNo)
        {
            // Packs the request for the previous or next bill number relative to NowBillNo.
            D9.Model.Bill.PageBillNoModel pbillnomodel = new D9.Model.Bill.PageBillNoModel();
            pbillnomodel.BillType = BillType; //单据类型
            pbillnomodel.PageType = PageType; //1 上一页 2 下一页
            pbillnomodel.NowBillNo = NowBillNo;
            pbillnomodel.UserId = SessionManager.GetLoginUser().UserId;
            // AdminId is fixed at 1, the same user ID that the rest of the class treats as having
            // all rights.
            pbillnomodel.AdminId = 1;
            // Whether drafts and history bills can be reached depends on two operator limits.
            pbillnomodel.HasDraft = D9.BLL.Login.OperatorLimit.GetLimit(1710710);
            pbillnomodel.HasHistory = D9.BLL.Login.OperatorLimit.GetLimit(1710910);
            return bll.GetPageBillNo(pbillnomodel);
        }

        /// <summary>
        /// 加载单据-- 单据使用数据
        /// </summary>
        /// <param name="BillNo"></param>
        protected virtual IResultData LoadBill(long BillNo)
        {
            // The result is always marked successful; errors surface as exceptions.
            IResultData resultData = ObjectFactory.GetInstance<IResultData>();
            resultData.IsSuccess = true;
            LoadBillParams _loadBillParams = new LoadBillParams();
            // The virtual hook fills in the procedure name, IsCustomConvert and the OnLoadBilled
            // handler; the default hook sets nothing.
            this.LoadBill(_loadBillParams);

            DataTable[] tableSource = null;
            // With no procedure name, tableSource stays null and no database load happens.
            if (!string.IsNullOrEmpty(_loadBillParams.ProcedureName))
            {
                tableSource = bll.LoadBill(BillNo,_loadBillParams.ProcedureName);
                // Index 1 is treated as the detail table. Unit display columns are added only when
                // the procedure returns a Convfactor column.
                if (tableSource[1].Columns.Contains("Convfactor"))
                {
                    tableSource[1] = ConvfactorData(tableSource[1]);
                }
            }

            //列表类型存储
            var billType = (int)this.GetBillType();
            //客户商品编码客户名称赋值
            if (Array.IndexOf(new int[] { (int)BillType.SaleOrderBill, (int)BillType.SaleBill, (int)BillType.SaleBackBill, (int)BillType.Asport, (int)BillType.SaleRetails, (int)BillType.SaleRetailsReturn
                ,(int)BillType.BumAssembly,(int)BillType.BumAssemblyRet,(int)BillType.BatchUpdate,(int)BillType.HandUpdate,(int)BillType.CompleteReceipt,(int)BillType.Receipt,(int)BillType.ReceiptRet
                ,(int)BillType.SalesOutboundOrder, (int)BillType.SalesOutbound, (int)BillType.OtherOutBill, (int)BillType.IssueReturn
            }, billType) >= 0)
            {
                GetGoodsCustInfo(tableSource[1]);
            }


            LoadBilledEventArgs eventArgs = new LoadBilledEventArgs();
            eventArgs.TableSourcce = tableSource;

            IHashObject billData = new HashObject();
            // With IsCustomConvert set, billData starts empty and the OnLoadBilled handler is
            // expected to build BillData from the raw tables.
            if (!_loadBillParams.IsCustomConvert)
            {
                billData = eventArgs.DatatTableToHash(tableSource);
            }
            //{处理固定配置

            billData["BillType"] = billType;//这里取this.GetBillType(),有些单据不对

            eventArgs.BillData = billData;
            // The handler may replace BillData, so the result is read from the event args after it
            // runs.
            _loadBillParams.OnLoadBilled(eventArgs);
            resultData.Data = eventArgs.BillData;
            return resultData;
        }


        /// <summary>
        /// 货品客户自定义商品编码给明细客户编码字段赋值
        /// </summary>
        /// <param name="dt"></param>
        protected void GetGoodsCustInfo(DataTable dt)
        {
            // Fills the customer code columns of the given table in place.
            bll.GetGoodsCustInfo(dt);
        }

        /// <summary>
        /// 获取往来单位权限
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="btypeID"></param>
        /// <returns></returns>
        protected bool HasBtypeLimit(int userID, long btypeID)
        {
            // Passes the user and business-partner IDs to the business layer unchanged.
            return bll.HasBtypeLimit(userID, btypeID);
        }

        /// <summary>
        /// 单据加载
        /// </summary>
        /// <param name="billParams"></param>
        protected virtual void LoadBill(LoadBillParams billParams)
        {

        }

        #endregion

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="bill"></param>
        [WebMethod]
        public IResultData SaveBill(Tbillmodel bill)
        {
            // The public web entry point; subclasses change behaviour by overriding SaveBillPost.
            return SaveBillPost(bill);
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="bill"></param>
        protected virtual IResultData SaveBillPost(Tbillmodel bill)
        {
            // BillPostManager chooses the posting class for this bill type, and Post saves the
            // bill model.
            return BillPostManager.CreateInstall<Tbillmodel>(this.GetBillType()).Post(bill);
        }


        /// <summary>
        /// 单据批量过账
        /// </summary>
        /// <param name="bill"></param>
        protected virtual IResultData BillBatchPost(Tbillmodel bill)
        {
            // Same posting class as SaveBillPost, but through BatchPost; reached through
            // BatchPostBill.
            return BillPostManager.CreateInstall<Tbillmodel>(this.GetBillType()).BatchPost(bill);
        }


        /// <summary>
        /// 重新保存单据
        /// </summary>
        /// <param name="bill"></param>
        [WebMethod]
        public IResultData AgainSaveBill(Tbillmodel bill)
        {
            return AgainSaveBillPost(bill);
        }

        /// <summary>
        /// 重新保存
        /// </summary>
        /// <param name="bill"></param>
        protected virtual IResultData AgainSaveBillPost(Tbillmodel bill)
        {
            // Re-saves an existing bill through the AgainPost path of the same posting class.
            return BillPostManager.CreateInstall<Tbillmodel>(this.GetBillType()).AgainPost(bill);
        }

        /// <summary>
        /// 获取重新保存串号
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetAgainInSerial(Tbillmodel bill)
        {
            // Asks the posting class for this bill type which serial numbers a re-save would bring
            // in.
            return BillPostManager.CreateInstall<Tbillmodel>(this.GetBillType()).GetAgainInSerial(bill);
        }

        /// <summary>
        /// 加载参与红冲类
        /// </summary>
        void LoadNeedInvoiceR(IHashObject data)
        {
            // Only the four sale and sale-return bill types carry IsInvoice; all other types leave
            // the data unchanged.
            var billType = this.GetBillType();
            if (billType != BillType.SaleBill && billType != BillType.SaleBackBill
                && billType != BillType.SaleRetails && billType != BillType.SaleRetailsReturn)
                return;

            // A missing IsInvoice defaults to 1, and an existing value is normalized to an
            // integer, so false becomes 0.
            if (!data.ContainsKey("IsInvoice"))
            {
                data["IsInvoice"] = 1;
            }
            else
            {
                data["IsInvoice"] = Convert.ToInt32(data["IsInvoice"]);
            }
        }

        /// <summary>
        /// 根据账户类型获取付款账户
        /// </summary>
        /// <param name="accountID"></param>
        /// <param name="billTypeID"></param>
        [WebMethod]
        public IHashObjectList GetQueryAtype(int billNo, string billTypeID)
        {
            // Delegates to the business layer with the bill number and bill type text.
            return bll.GetQueryAtype(billNo, billTypeID);
        }

        /// <summary>
        /// 按商品批量获取往来单位
        /// </summary>
        /// <param name="GoodsID"></param>
        /// <param name="GoodsIDs"></param>
        [WebMethod]
        public IHashObjectList GetGoodsBtypeNo(int BTypeID, string GoodsIDs)
        {
            return bll.GetGoodsBtypeNo(BTypeID, GoodsIDs);
        }

        /// <summary>
        /// 判断往来单位是否已经开始交易
        /// </summary>
        /// <param name="BTypeID"></param>
        /// <returns></returns>
        [WebMethod]
        public bool btypeDealCheck(int BTypeID)
        {
            // The second argument is passed as null.
            return new BillUtils().BTypeHasDeal(BTypeID, null);
        }

        /// <summary>
        /// 获取指定ID商品的商品资料
        /// </summary>
        /// <param name="GoodsName"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable getGoodsDataByID(int GoodsID)
        {
            return bll.getGoodsDataByID(GoodsID);
        }

        /// <summary>
        /// 获取商品图片地址
        /// </summary>
        /// <param name="GoodsID"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable getGoodsGraph(string GoodsID)
        {
            // An empty ID returns null without calling the database.
            if (string.IsNullOrEmpty(GoodsID))
            {
                return null;
            }
            return bll.getGoodsGraph(GoodsID);
        }

        /// <summary>
        /// 条码录入
        /// </summary>
        /// <param name="barCode"></param>
        /// <returns>返回值：
        /// 1：customItem 空间自定义项
        /// 2：goods
        /// </returns>
        [WebMethod, NeedSyncProxy]
        public IHashObject BarCodeInput(IHashObject pageParam)
        {
            // Barcode lookup in the business layer; per the summary, the result carries custom
            // items and goods.
            return bll.BarCodeInput(pageParam);
        }

        /// <summary>
        /// btn精确查询商品资料
        /// </summary>
        /// <returns></returns>
        [WebMethod, NeedSyncProxy]
        public IHashObject ExactPtype(IHashObject pageParam)
        {
            // The Exact* methods pass the client's page parameters straight to the matching
            // business lookup.
            return bll.ExactPtype(pageParam);
        }

        /// <summary>
        /// btn精确查询往来单位
        /// </summary>
        /// <returns></returns>
        [WebMethod, NeedSyncProxy]
        public IHashObject ExactBtype(IHashObject pageParam)
        {
            return bll.ExactBtype(pageParam);
        }

        /// <summary>
        /// btn精确查询往来单位分类
        /// </summary>
        /// <returns></returns>
        [WebMethod, NeedSyncProxy]
        public IHashObject ExactDtype(IHashObject pageParam)
        {
            return bll.ExactDtype(pageParam);
        }

        /// <summary>
        /// btn精确查询职员
        /// </summary>
        /// <returns></returns>
        [WebMethod, NeedSyncProxy]
        public IHashObject ExactEtype(IHashObject pageParam)
        {
            return bll.ExactEtype(pageParam);
        }

        /// <summary>
        /// btn精确查询经办人
        /// </summary>
        /// <returns></returns>
        [WebMethod, NeedSyncProxy]
        public IHashObject ExactOperator(IHashObject pageParam)
        {
            return bll.ExactOperator(pageParam);
        }

        /// <summary>
        /// btn精确查询仓库
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public IHashObject ExactKtype(IHashObject pageParam)
        {
            return bll.ExactKtype(pageParam);
        }

        /// <summary>
        /// btn精确查询账户
        /// </summary>
        /// <returns></returns>
        [WebMethod, NeedSyncProxy]
        public IHashObject ExactAtype(IHashObject pageParam)
        {
            return bll.ExactAtype(pageParam);
        }

        /// <summary>
        /// btn精确查询往来单位分类
        /// </summary>
        /// <returns></returns>
        [WebMethod, NeedSyncProxy]
        public IHashObject ExactPTtype(IHashObject pageParam)
        {
            return bll.ExactPTtype(pageParam);
        }

        /// <summary>
        /// btn精确单据分类
        /// </summary>
        /// <returns></returns>
        [WebMethod, NeedSyncProxy]
        public IHashObject ExactBillType(IHashObject pageParam)
        {
            return bll.ExactBillType(pageParam);
        }


        /// <summary>
        /// btn精确会员卡类型
        /// </summary>
        /// <returns></returns>
        [WebMethod, NeedSyncProxy]
        public IHashObject ExactVipCardType(IHashObject pageParam)
        {
            return bll.ExactVipCardType(pageParam);
        }

        /// <summary>
        /// 保存最后一次选择的往来单位、仓库等信息
        /// </summary>
        /// <param name="baseid"></param>
        /// <param name="dataField"></param>
        [WebMethod]
        public void SaveLastSelectBaseInfo(int baseID, string dataField)
        {
            // Maps the client field name to the enum of remembered selection kinds.
            int sepid = 0;
            switch (dataField)
            {
                case "BTypeID":
                    sepid = (int)BaseInfo.SelectedProductSpe.往来单位;
                    break;
                case "ElyID":
                    sepid = (int)BaseInfo.SelectedProductSpe.职员;
                    break;
                case "DeptID":
                    sepid = (int)BaseInfo.SelectedProductSpe.部门;
                    break;
                case "WhsID":
                    sepid = (int)BaseInfo.SelectedProductSpe.仓库;
                    break;
                case "GoodsID":
                    sepid = (int)BaseInfo.SelectedProductSpe.商品;
                    break;
                case "FinanceID":
                    sepid = (int)BaseInfo.SelectedProductSpe.账户;
                    break;
                case "InWhsID":
                    sepid = (int)BaseInfo.SelectedProductSpe.转入仓库;
                    break;
                case "OutWhsID":
                    sepid = (int)BaseInfo.SelectedProductSpe.转出仓库;
                    break;
            }
            // Unknown field names leave sepid at 0, and nothing is saved.
            if (sepid != 0)
            {
                bll.SaveLastSelectBaseInfo(baseID, sepid);
            }

        }

        /// <summary>
        /// 添加商品与默认仓库信息
        /// </summary>
        /// <param name="pData"></param>
        /// <param name="whsID"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObjectList AddDefaultWhsPt(List<object> pData, int whsID)
        {
            // Delegates adding the given goods rows with the warehouse ID to the business layer.
            return bll.AddDefaultWhsPt(pData, whsID);
        }

        /// <summary>
        /// 重新获取价格
        /// </summary>
        /// <param name="pData"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObject GetPrice(IHashObject pageParam)
        {
            // Price lookup is done in the business layer from the client parameters.
            return bll.GetPrice(pageParam);
        }

        /// <summary>
        /// 串号带出规格
        /// </summary>
        /// <param name="pData"></param>
        /// <returns></returns>
        [WebMethod, NeedSyncProxy]
        public IHashObjectList AddSerialGoodsUnit(List<object> pData, IHashObject param)
        {
            // Delegates the serial-number rows and parameters to the business layer.
            return bll.AddSerialGoodsUnit(pData, param);
        }

        /// <summary>
        /// 获取往来单位/商品可修改的权限
        /// </summary>
        /// <param name="baseType"></param>
        /// <returns></returns>
        [WebMethod, NeedSyncProxy]
        public IHashObject GetBaseLimit(string baseType)
        {
            // Returns view and modify flags. User 1 gets both true, "P" checks the goods-record
            // detail pair, "B" checks the business-partner detail pair, and any other value gets
            // both false.
            IHashObject returndata = new HashObject();
            IHashObject dt = new HashObject();
            if (SessionManager.UserID == 1)
            {
                returndata["view"] = true;
                returndata["modify"] = true;

                return returndata;
            }
            switch (baseType)
            {
                case "P":
                    // One call fetches both limits, keyed by limit ID text, and GetAllowLimit
                    // reads each one out.
                    dt = OperatorLimit.GetLimit(OperatorLimit.LimitKey.jurID, (int)LimitID.商品参数.单据商品档案明细查看, (int)LimitID.商品参数.单据商品档案明细修改);
                    returndata["view"] = GetAllowLimit(dt, (int)LimitID.商品参数.单据商品档案明细查看);
                    returndata["modify"] = GetAllowLimit(dt, (int)LimitID.商品参数.单据商品档案明细修改);
                    break;
                case "B":
                    dt = OperatorLimit.GetLimit(OperatorLimit.LimitKey.jurID, (int)LimitID.商品参数.往来单位明细查看, (int)LimitID.商品参数.往来单位明细修改);
                    returndata["view"] = GetAllowLimit(dt, (int)LimitID.商品参数.往来单位明细查看);
                    returndata["modify"] = GetAllowLimit(dt, (int)LimitID.商品参数.往来单位明细修改);
                    break;
                default:
                    returndata["view"] = false;
                    returndata["modify"] = false;
                    break;
            }
            return returndata;
        }

        /// <summary>
        /// 获取可查看
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        private bool GetAllowLimit(IHashObject obj, int id)
        {
            object value;
            // A missing key or a false value both give false.
            if (obj.TryGetValue(id.ToString(), out value) && Convert.ToBoolean(value))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 计算换算关系显示及辅助数量
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public DataTable ConvfactorData(DataTable dt)
        {
            // Adds two text columns, then fills them for each row. DataColumnCollection.Add throws
            // if either column already exists.
            dt.Columns.Add("ConvfactorShow", typeof(string));
            dt.Columns.Add("AuQty", typeof(string));
            foreach (DataRow dr in dt.Rows)
            {
                // Each row lists three units, Unit1 to Unit3 with their factors; an empty unit
                // name means that slot is not used.
                List<_Unit> Unitlist = new List<_Unit>();
                _Unit unit1 = new _Unit();

                unit1.Convfactor = Convert.ToDecimal(dr["Convfactor1"]);
                unit1.Unit = dr["Unit1"].ToString();
                Unitlist.Add(unit1);
                _Unit unit2 = new _Unit();

                unit2.Convfactor = Convert.ToDecimal(dr["Convfactor2"]);
                unit2.Unit = dr["Unit2"].ToString();
                Unitlist.Add(unit2);
                _Unit unit3 = new _Unit();

                unit3.Convfactor = Convert.ToDecimal(dr["Convfactor3"]);
                unit3.Unit = dr["Unit3"].ToString();
                Unitlist.Add(unit3);
                decimal sumQty = Convert.ToDecimal(dr["BSQty"]);//计价数量
                // Sorts in place, so Unitlist and SortedUnitList are the same list after this
                // line, ordered from largest factor to smallest.
                List<_Unit> SortedUnitList = ConvfactorSort(Unitlist);//按照换算系数排序由高到低
                //根据unitList拼接Convfactorshow
                //UnitList 有序
                if (SortedUnitList[1].Unit == "" && SortedUnitList[2].Unit == "")
                {   //单位1
                    dr["ConvfactorShow"] = "1" + SortedUnitList[0].Unit;
                }
                else if (SortedUnitList[2].Unit == "")
                {   //单位1 单位2
                    // The ratio is formatted with at most two decimals, and a trailing decimal
                    // point is removed. For example, factors 12 and 1 give "12".
                    string conv1 = (SortedUnitList[0].Convfactor / SortedUnitList[1].Convfactor).ToString("#.##");
                    if (conv1.EndsWith("."))
                    {
                        conv1 = conv1.Substring(0, conv1.Length - 1);
                    }
                    dr["ConvfactorShow"] = "1" + SortedUnitList[0].Unit + "=" + conv1 + SortedUnitList[1].Unit;
                }
                else
                {   //单位1 单位2 单位3
                    string conv1 = (SortedUnitList[0].Convfactor / SortedUnitList[1].Convfactor).ToString("#.##");
                    if (conv1.EndsWith("."))
                    {
                        conv1 = conv1.Substring(0, conv1.Length - 1);
                    }
                    string conv2 = (SortedUnitList[0].Convfactor / SortedUnitList[2].Convfactor).ToString("#.##");
                    if (conv2.EndsWith("."))
                    {
                        conv2 = conv2.Substring(0, conv2.Length - 1);
                    }
                    // Three units chain both ratios from the largest unit. For example, box 24,
                    // pack 6 and piece 1 give "1box=4pack=24piece".
                    dr["ConvfactorShow"] = "1" + SortedUnitList[0].Unit + "=" + conv1 + SortedUnitList[1].Unit + "=" + conv2 + SortedUnitList[2].Unit;
                }

                // A negative quantity is split using its absolute value, and a minus sign is put
                // in front of the result.
                if (sumQty < 0)
                {   //负数加上-，货品数量为正数
                    dr["AuQty"] = "-" + _calcAuQty(-sumQty, Unitlist, SortedUnitList);
                }
                else
                {
                    dr["AuQty"] = _calcAuQty(sumQty, Unitlist, SortedUnitList);
                }
            }

            return dt;
        }

        /// <summary>
        /// 获取辅助单位信息
        /// </summary>
        /// <param name="sumQty">数量</param>
        /// <param name="unitList">单位列表</param>
        /// <param name="SortedUnitList">已排序好的单位列表</param>
        /// <returns></returns>
        public string _calcAuQty(decimal sumQty, List<_Unit> unitList, List<_Unit> SortedUnitList)
        {
            // The largest factor must not be zero, since decimal division by zero throws. The
            // remainder after whole large units is split among the smaller units.
            decimal bigUnitQty = sumQty / SortedUnitList[0].Convfactor;//大单位个数/小单位个数
            decimal bigUnitWholeQty = Math.Truncate(bigUnitQty);
            // A zero factor for the middle or small unit yields 0 instead of dividing.
            decimal midUnitQty = SortedUnitList[1].Convfactor == 0 ? 0 : (sumQty - SortedUnitList[0].Convfactor * bigUnitWholeQty) / SortedUnitList[1].Convfactor;//(总数-大单位数量)/中间单位个数
            decimal midUnitWholeQty = Math.Truncate(midUnitQty);
            decimal smallUnitQty = SortedUnitList[2].Convfactor == 0 ? 0 : ((sumQty - SortedUnitList[0].Convfactor * bigUnitWholeQty - SortedUnitList[1].Convfactor * midUnitWholeQty) / SortedUnitList[2].Convfactor);//(总数-大单位个数-中间单位个数)/最小单位个数
            decimal smallUnitWholeQty = Math.Truncate(smallUnitQty);

            // Whole counts per unit, which decide which parts are printed. In ConvfactorData both
            // list arguments are the same instance, so the unit names match the sorted factors.
            List<decimal> DecimalList = new List<decimal>() { bigUnitWholeQty, midUnitWholeQty, smallUnitWholeQty };
            string Aquantity = "";
            // With one unit, the full fractional quantity is printed. For example, 30 with a
            // factor of 24 gives "1.25box".
            if (unitList[1].Unit == "" && unitList[2].Unit == "")
            {
                Aquantity = bigUnitQty + unitList[0].Unit;
            }
            else if (unitList[1].Unit != "" && unitList[2].Unit == "")
            {
                // With two units, the whole large count is printed, then the middle count with its
                // fraction. For example, 30 with box 24 and piece 1 gives "1box6piece".
                for (int i = 0; i < 2; i++)
                {   //2位
                    if (DecimalList[i] != 0)
                    {
                        if (i == 1)
                        {
                            Aquantity = Aquantity + midUnitQty + unitList[i].Unit;
                        }
                        else
                        {
                            Aquantity = Aquantity + DecimalList[i] + unitList[i].Unit;
                        }
                    }
                }
                //特别判断,如果中间单位等于0并且数量不等于0，那么这个数量需要转为小数显示
                if (midUnitWholeQty == 0 && midUnitQty != 0)
                {   //再需要加上最小单位数
                    Aquantity = Aquantity + Math_D9.roundTo(midUnitQty, 4) + unitList[1].Unit;//默认设置4位够了吧
                }
            }
            else
            {
                // The three-unit case. For example, 30 with box 24, pack 6 and piece 1 gives 1, 1
                // and 0, so the result is "1box1pack".
                for (int i = 0; i < 3; i++)
                {   //3位
                    if (DecimalList[i] != 0)
                    {
                        if (i == 2)
                        {
                            Aquantity = Aquantity + smallUnitQty + unitList[i].Unit;
                        }
                        else
                        {
                            Aquantity = Aquantity + DecimalList[i] + unitList[i].Unit;
                        }
                    }
                }
                //特别判断,如果最小单位等于0并且数量不等于0，那么这个数量需要转为小数显示
                if (smallUnitWholeQty == 0 && smallUnitQty != 0)
                {   //再需要加上最小单位数
                    Aquantity = Aquantity + Math_D9.roundTo(smallUnitQty, 4) + unitList[2].Unit;//默认设置4位够了吧
                }
            }

            return Aquantity;
        }


        /// <summary>
        /// 换算系数自动排序
        /// </summary>
        /// <param name="unitList"></param>
        /// <returns></returns>
        public List<_Unit> ConvfactorSort(List<_Unit> unitList)
        {
            // An exchange sort into descending factor order. A slot with an empty unit name is
            // never moved forward. For example, [piece 1, box 24, "" 0] becomes [box 24, piece 1,
            // "" 0].
            for (int i = 0; i < unitList.Count; i++)
            {
                for (int j = i + 1; j < unitList.Count; j++)
                {   //冒泡
                    if (unitList[j].Unit != "" && unitList[i].Convfactor < unitList[j].Convfactor)
                    {   //大于换算系数为0的时候不需要判断
                        // Swaps the fields rather than the objects, so the _Unit instances are
                        // changed and the same list is returned.
                        decimal tempQty = unitList[i].Convfactor;
                        unitList[i].Convfactor = unitList[j].Convfactor;
                        unitList[j].Convfactor = tempQty;
                        string tempUnit = unitList[i].Unit;
                        unitList[i].Unit = unitList[j].Unit;
                        unitList[j].Unit = tempUnit;
                    }
                }
            }

            return unitList;
        }

        /// <summary>
        /// 是否有修改商品价格的权限
        /// </summary>
        [WebMethod, NeedSyncProxy]
        public bool HasPriceLimit()
        {
            // The price-edit check is done by the business layer.
            return bll.CheckPriceLimit();
        }

        #region 批量操作前台系统调取接口方法

        /// <summary>
        /// 暴露给前端批量过账的公共接口
        /// </summary>
        /// <param name="bill">单据参数接口</param>
        /// <returns>单据保存结果接口</returns>
        public IResultData BatchPostBill(long BillNo)
        {
            // Loads the saved bill, marks it as posted by setting IsDraft to 0, turns the data
            // into the bill model, and sends it through BillBatchPost.
            IHashObject viewData = LoadBill(BillNo).Data as IHashObject;
            viewData["IsDraft"] = 0;
            Tbillmodel bill = Activator.CreateInstance<Tbillmodel>();
            // The model built from the loaded data is the one that gets posted.
            bill = DataAssembly.AssemblyBillModel<Tbillmodel>(viewData);
            return BillBatchPost(bill);
        }
        #endregion


        /// <summary>
        /// 取批次汇总明细
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public DataTable AddDefaulBatch(List<object> param, int billType)
        {
            // Delegates the parameters and bill type for the batch summary to the business layer.
            return bll.AddDefaulBatch(param, billType);
        }

        #region 微信支付接口

        /// <summary>
        /// 提取微信支付汇总数据
        /// </summary>
        /// <param name="billType">银点的单据类型</param>
        /// <param name="billNo">银点的单据单号</param>
        /// <returns></returns>
        [WebMethod, NeedSyncProxy]
        public IHashObject GetWXTotal(int billType, long billNo)
        {
            // Summary totals for WeChat Pay for the given bill.
            return bll.GetWXTotal(billType, billNo);
        }

        /// <summary>
        /// Loads the embedded client certificate with the password from the profile's WeChat Pay
        /// config, and reports true once it loads. A missing resource or a wrong password throws
        /// instead of returning false.
        /// </summary>
        [WebMethod]
        public bool GetWXRedBackFlag()
        {
            WxPayConfig wxPayConfig = WxPayConfigSettings.getValue(SessionManager.GetProfile());
            Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("D9.WXRefund.apiclient_cert.p12");
            byte[] data = new byte[s.Length];
            s.Read(data, 0, (int)s.Length);
            X509Certificate2 cret = new X509Certificate2(data, wxPayConfig.SSLCert_Password, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
            s.Close();

            if (cret == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// The refund is handled by WXPayRefund; sellBillCode defaults to an empty string.
        /// </summary>
        [WebMethod, NeedSyncProxy]
        public IResultData WXPayRefund(int billType, int billNo,
            string retBillCode, string sellBillCode = "")
        {
            return new WXPayRefund().Refund(billType, billNo,
                retBillCode, sellBillCode);
        }

        [WebMethod]
        public IHashObjectList GetWXPayLog(int billType, long billNo)
        {
            return bll.GetWXPayLog(billType, billNo);
        }

        /// <summary>
        /// The third argument is always 0 from this entry point.
        /// </summary>
        [WebMethod]
        public void SetWXPayAccount(int billType, long billNo)
        {
            bll.SetWXPayAccount(billType, billNo, 0);
        }

        #endregion

        /// <summary>
        /// 取扩展数据
        /// </summary>
        /// <param name="BTypeID"></param>
        /// <param name="WhsID"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObject GetExpandData(int BTypeID, int WhsID)
        {
            // Both IDs are SQL parameters. The query joins one partner row with one warehouse row,
            // so if either ID matches nothing, no row comes back.
            using (DbHelper db = new DbHelper(SessionManager.ConnectionString))
            {
                db.AddParameter("@BTypeID", BTypeID);
                db.AddParameter("@WhsID", WhsID);
                return db.SelectFirstRow(@" SELECT b.BTypeCode,b.Tel BType_Tel,b.MTel BType_MTel,b.LinkMan BType_LinkMan,b.Adress BType_Address,
                                            b.Remark BType_Remark,b.Email BType_Email,WhsNO,w.Tel Whs_Tel,w.LinkMan Whs_LinkMan,w.Address Whs_Address,
                                            w.Remark Whs_Remark FROM dbo.BD_Btype b,dbo.BD_Whs w WHERE b.BTypeID=@BTypeID AND w.WhsID=@WhsID ");
            }
        }

        /// <summary>
        /// 取默认仓库
        /// </summary>
        /// <returns></returns>
        private IHashObject GetDefaultStock()
        {
            // The default warehouse is looked up by the session user ID; Initialize and
            // NewBillInitData both check for null.
            return bll.GetDefaultStock(SessionManager.UserID);
        }

        /// <summary>
        /// 是否缓存页面配置
        /// </summary>
        /// <param name="controllerName"></param>
        /// <returns></returns>
        public bool NeedCache(string controllerName)
        {
            // Returns false for every controller name, so this page never asks for its generated
            // configuration to be cached.
            return false;
        }

        /// <summary>
        /// 生成页面（附加用户自定义项）
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        public Stream Build(XmlTextReader reader)
        {
            // Joins the outer XML of the nodes the reader walks over into one string.
            StringBuilder xmlBuilder = new StringBuilder();
            while (reader.Read())
            {
                string outerXml = reader.ReadOuterXml();
                xmlBuilder.Append(outerXml);
            }
            // Gives subclasses the chance to reshape the document. A null result sends back the
            // joined XML unchanged, as UTF-8.
            XDocument document = RehandlingXml(xmlBuilder.ToString());
            if (document == null)
            {
                return new MemoryStream(Encoding.UTF8.GetBytes(xmlBuilder.ToString()));
            }
            // Elements with a ConfigID attribute are the points where user-defined elements can be
            // attached; int.Parse throws if any ConfigID is not numeric.
            List<XElement> configElements = document.Descendants().Where(node => node.Attribute("ConfigID") != null).ToList();
            IDictionary<int, int> pageConfigIDs = GetPageConfigID(configElements.Select(item => int.Parse(item.Attribute("ConfigID").Value)).ToList());
            // User-defined elements are added only when at least one ConfigID element exists and
            // it maps to a page config ID.
            if (configElements != null && configElements.Count > 0 && pageConfigIDs.Count > 0)
            {
                D9.UserDefined.BillDefinedInitialize definedInitialize = new D9.UserDefined.BillDefinedInitialize();
                switch (this.GetBillType())
                {
                    case BillType.SaleBill:
                    case BillType.SaleRetails:
                    case BillType.SaleOrderBill:
                    case BillType.Asport:
                    case BillType.SaleBackBill:
                    case BillType.SaleRetailsReturn:
                    case BillType.BatchUpdate:
                    case BillType.HandUpdate:
                        // Sale-side bill types use user-defined set 0, and all others use set 1.
                        definedInitialize.Type = 0;
                        break;
                    default:
                        definedInitialize.Type = 1;
                        break;
                }
                definedInitialize.XElementListByUserDefine(configElements, pageConfigIDs);
                foreach (KeyValuePair<int, List<XElement>> configModelXElement in definedInitialize.ConfigModelXElement)
                {
                    // User-defined elements are appended under the first element whose ConfigID
                    // equals the key.
                    XElement pageXElement = configElements.Where(item => item.Attribute("ConfigID").Value == configModelXElement.Key.ToString()).FirstOrDefault();
                    configModelXElement.Value.ForEach(item => pageXElement.Add(item));
                }
            }
            StringBuilder resultBuilder = new StringBuilder();
            // XDocument.ToString leaves out the XML declaration, so it is written here first.
            resultBuilder.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
            resultBuilder.AppendLine(document.ToString());
            // Removes the empty namespace declarations that LINQ to XML writes on added elements
            // that have no namespace.
            string result = resultBuilder.ToString().Replace("xmlns=\"\"", "");
            return new MemoryStream(Encoding.UTF8.GetBytes(result));
        }

        /// <summary>
        /// 获取页面配置ID对应关系
        /// </summary>
        /// <param name="pageConfigID"></param>
        /// <returns></returns>
        private IDictionary<int, int> GetPageConfigID(List<int> pageConfigID)
        {
            // A page that implements IPageIdentity supplies its own mapping. Otherwise each ID
            // maps to itself, and a ConfigID that appears twice makes Dictionary.Add throw.
            IPageIdentity pageIdentity = this as IPageIdentity;
            if (pageIdentity == null)
            {
                if (pageConfigID == null || pageConfigID.Count == 0)
                {
                    return new Dictionary<int, int>();
                }
                IDictionary<int, int> configIDs = new Dictionary<int, int>();
                foreach (int id in pageConfigID)
                {
                    configIDs.Add(id, id);
                }
                return configIDs;
            }
            return pageIdentity.GetPageConfigID(pageConfigID);
        }

        /// <summary>
        /// 获取报表公式
        /// </summary>
        /// <param name="BillType"></param>
        /// <returns></returns>
        public IHashObject GetFormula(int BillType)
        {
            // Maps each ColumnDataField to its Formula in [order] sequence; when a field appears
            // twice, the later row wins.
            IHashObject viewData = new HashObject();
            using (DbHelper dbHelper = new DbHelper(SessionManager.ConnectionString))
            {
                dbHelper.AddParameter("@BillType", BillType);
                IHashObjectList sqlResult = dbHelper.Select("SELECT ColumnDataField,ColumnName,Formula,DisplayFormula,BillType FROM SS_BillFormula WHERE BillType=@BillType order BY [order]");
                for (int i = 0; i < sqlResult.Count; i++)
                {
                    viewData[sqlResult[i]["ColumnDataField"].ToString()] = sqlResult[i]["Formula"];
                }
            }
            return viewData;
        }

        /// <summary>
        /// 获取报表公式
        /// </summary>
        /// <param name="BillType"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObjectList GetFormulaExpandData(int BillType)
        {
            using (DbHelper dbHelper = new DbHelper(SessionManager.ConnectionString))
            {
                dbHelper.AddParameter("@BillType", BillType);
                // Returns every formula row for the type, with all columns and no ordering.
                return dbHelper.Select(" SELECT ColumnDataField,ColumnName,Formula,DisplayFormula,BillType FROM SS_BillFormula WHERE BillType=@BillType ");
            }
        }

        #region 键盘打印
        /// <summary>
        /// 键盘打印保存日志验证打印次数是否已超限
        /// </summary>
        /// <param name="pmodel"></param>
        /// <returns></returns>
        [WebMethod]
        public IResultData doSavePrintLog(D9.Model.SysSet.PrintLogModel pmodel)
        {
            // Checks the print limit and then writes the log. Export logging, ExcuteType 4,
            // succeeds without writing when ExportRecordPrintCount is 0.
            IResultData resultData = ObjectFactory.GetInstance<IResultData>();
            IHashObject printSet = GetBillPrintSetInfo(pmodel.BillTypeID);
            // Null means no print settings row exists for the type; a value that is not numeric
            // makes int.Parse throw.
            int? printCount = printSet == null ? (int?)null : int.Parse(printSet["ExportRecordPrintCount"].ToString());
            if (pmodel.ExcuteType == 4 && printCount == 0)
            {
                resultData.IsSuccess = true;
                return resultData;
            }
            // This local BillPrintSetBLL hides the class's bll field for the rest of the method.
            BillPrintSetBLL bll = ObjectFactory.GetInstance<BillPrintSetBLL>();
            // Each log entry records one print, with the client IP, the user and the current time.
            pmodel.PrintIP = WeiXinGraspSdk.HttpService.GetIP();
            pmodel.PrintCount = 1;
            pmodel.PrintEID = SessionManager.GetLoginUser().UserId;
            pmodel.PrintTime = DateTime.Now.ToString();
            // The count check comes first, and a failure is returned without writing a log.
            resultData = bll.CheckPrintCount(pmodel);
            if (!resultData.IsSuccess)
            {
                return resultData;
            }
            return bll.doSavePrintLog(pmodel);
        }
        /// <summary>
        /// 键盘打印保存日志验证打印次数是否已超限
        /// </summary>
        /// <param name="pmodel"></param>
        /// <returns></returns>
        [WebMethod]
        public IResultData doCheckPrintLog(D9.Model.SysSet.PrintLogModel pmodel)
        {
            // Same checks and the same filled model as doSavePrintLog, but nothing is saved.
            IHashObject printSet = GetBillPrintSetInfo(pmodel.BillTypeID);
            int? printCount = printSet == null ? (int?)null : int.Parse(printSet["ExportRecordPrintCount"].ToString());
            IResultData resultData = ObjectFactory.GetInstance<IResultData>();
            if (pmodel.ExcuteType == 4 && printCount == 0)
            {
                resultData.IsSuccess = true;
                return resultData;
            }
            BillPrintSetBLL bll = ObjectFactory.GetInstance<BillPrintSetBLL>();
            pmodel.PrintIP = WeiXinGraspSdk.HttpService.GetIP();
            pmodel.PrintCount = 1;
            pmodel.PrintEID = SessionManager.GetLoginUser().UserId;
            pmodel.PrintTime = DateTime.Now.ToString();
            return bll.CheckPrintCount(pmodel);
        }
        /// <summary>
        /// 获取单据打印配置信息
        /// </summary>
        /// <param name="BillTypeID">单据ID</param>
        private IHashObject GetBillPrintSetInfo(int BillTypeID)
        {
            // Returns the print settings row for the type; callers handle a null result as having
            // no settings.
            IHashObject resultDate = new HashObject();
            string sql = @"SELECT NewStatusPrint,SaveStatusPrint,PostStatusPrint,AfterPostPrint,AfterSavePrint,PrintCount,ExportRecordPrintCount FROM SS_BillPrintSet WHERE BillTypeID=@BillTypeID";
            using (DbHelper dbHelper = new DbHelper(SessionManager.ConnectionString))
            {
                dbHelper.AddParameter("@BillTypeID", BillTypeID);
                resultDate = dbHelper.SelectFirstRow(sql);
            }
            return resultDate;
        }


        /// <summary>
        /// 提取往来单位往来金额（往来账，进货、退货、销售、退货）
        /// </summary>
        /// <param name="BTypeID"></param>
        /// <param name="WhsID"></param>
        /// <returns></returns>
        [WebMethod]
        public decimal GetBeforeAp(int BTypeID)
        {
            // The business layer returns the partner's payable-side balance.
            return bll.GetBeforeAp(BTypeID);
        }

        /// <summary>
        /// 提取往来单位往来金额（往来账，进货、退货、销售、退货、期初）
        /// </summary>
        /// <param name="BTypeID"></param>
        /// <param name="WhsID"></param>
        /// <returns></returns>
        [WebMethod]
        public decimal GetBeforeAr(int BTypeID)
        {
            // The business layer returns the receivable-side balance, which per the summary
            // includes opening amounts.
            return bll.GetBeforeAr(BTypeID);
        }

        #endregion

        /// <summary>
        /// A unit name with its conversion factor; its setters are public so that ConvfactorSort
        /// can swap values in place.
        /// </summary>
        public class _Unit
        {
            public decimal Convfactor { get; set; }
            public string Unit { get; set; }
        }
    }
}
