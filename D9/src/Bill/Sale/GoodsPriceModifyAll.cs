/*
 * Builds the batch price adjustment page and applies the formulas it submits. Initialize first
 * writes the per-key permission flags "V<key>" into Context. GetPriceList then uses those flags to
 * choose which current prices the user may change and to build the dropdown choices.
 * GetListViewSoure seeds each editable row from a saved plan when one applies. The order matters
 * because the later steps read the flags that the first step writes. UpdateAll joins the submitted
 * rows into one comma-separated formula string and, when that string is not empty, hands it to
 * PriceManager inside a Task and may save the rows as a plan.
 */
using System;
using System.Collections;
using System.Text;
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.Login;
using D9.BLL.SysSet;
using D9.DAL.Report.Sale;
using D9.Interface.Model;
using D9.Model;
using D9.Report;
using StructureMap;

namespace D9.Bill.Sale
{
    [NeedLogin]
    public class GoodsPriceModifyAll : Page<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();
            GetPriceLimit();
            IHashObjectList enablePriceList = GetPriceList();
            GetListViewSoure(enablePriceList);
            // Saving is enabled only when at least one price passed the permission filter in
            // GetPriceList.
            Context["SaveEnable"] = enablePriceList.Count > 0;
        }

        [WebMethod]
        public IResultData UpdateAll(IHashObject data)
        {
            IResultData result = ObjectFactory.GetInstance<IResultData>();
            // A priceList that is not a list, or rows all left at 9999, give an empty string, so
            // nothing is written and success is reported anyway.
            string about = GetFumula(data["priceList"]);

            if (!string.IsNullOrWhiteSpace(about))
            {
                data["Fumula"] = about;
                // The Task is disposed as soon as the update finishes, so the plan save below runs
                // outside it.
                using (Task task = new Task(SessionManager.ConnectionString))
                {
                    PriceManager pm = new PriceManager(task);
                    pm.UpdateAll(data, ref result);
                }
                // Plans are saved only when this setting is 1; GetListViewSoure reads the same
                // setting to decide whether saved plans are loaded back.
                if (ConfigData.GeteValue<int>(ConfigKey.批量调价预案,0)==1)
                	new QueryPlan().SavePricePlan(data);
            }
            else
            {
                result.IsSuccess = true;
                result.CustomData = "更新成功";
            }

            return result;
        }

        private void GetPriceLimit()
        {
            const string LimitDefine = "1131710,1131810,1131910";
            HashObject limits = new HashObject();
            // Walks keys 1131010, 1131110 and so on up to 1132910 (20 values, step 100), skipping
            // any key whose text appears in LimitDefine. User ID 1 gets every flag true and other
            // users get OperatorLimit's answer. Each flag is stored twice: as a page value and
            // inside the OtherLimit object.
            for (int key = 1131010; key < 1133010 ; key = key + 100)
            {
                if (!LimitDefine.Contains(key.ToString()))
                {
                    var premit = SessionManager.UserID == 1
                    || OperatorLimit.GetLimit(key);
                    Context[string.Format("V{0}", key)] = premit;
                    limits[string.Format("V{0}", key)] = premit;
                }
            }
            Context["OtherLimit"] = limits;
        }

        private IHashObjectList GetPriceList()
        {
            IHashObjectList allPriceList = PriceName.GetCurrentPrice();
            IHashObjectList enablePriceList = new HashObjectList();
            IHashObjectList nowpriceItems = new HashObjectList();
            // Choice 9999 means no formula; GetFumula and GetListViewSoure treat that id as
            // leaving the price unchanged.
            nowpriceItems.Add(CreateItem(9999, "[无公式]"));
            foreach (IHashObject item in allPriceList)
            {
                PricePreset priceDefine = 0;
                // An unparsable priceid leaves priceDefine at 0, which the next check drops. A
                // price is kept only if the flag named by its enum field text is true, and a flag
                // missing from Context converts to false.
                Enum.TryParse(item["priceid"].ToString(), out priceDefine);
                if (priceDefine != 0 && Convert.ToBoolean(Context[string.Format("V{0}", EnumDescription.GetFieldText(priceDefine))]))
                {
                    HashObject tempData = new HashObject();
                    // The row is copied before its display name is changed, so the item in
                    // allPriceList keeps its own name.
                    item.CopyTo(tempData);
                    string dname = item["displayname"].ToString();
                    //设置列表数据
                    nowpriceItems.Add(CreateItem(item["priceid"], string.Format("{0}{1}", "现", dname)));
                    tempData["displayname"] = string.Format("{0}{1}", "新", dname);
                    enablePriceList.Add(tempData);
                }
            }
            // Source choices -1 and -2 are added only when their own permission flags are set.
            if (Convert.ToBoolean(Context["V1131610"]))
            {
                nowpriceItems.Add(CreateItem(-1, "成本均价"));
            }

            if (Convert.ToBoolean(Context["V1131510"]))
            {
                nowpriceItems.Add(CreateItem(-2, "最近进价"));
            }
            nowpriceItems.Add(CreateItem(0, 0));
            Context["NowPrice"] = nowpriceItems;
            IHashObjectList scaleItems = new HashObjectList();
            // Offers precisions from 0 through DecimalScale inclusive; for example, a DecimalScale
            // of 2 gives the choices 0, 1 and 2.
            for (int i = 0; i < Settings.DecimalScale + 1; i++)
            {
                scaleItems.Add(CreateItem(i, i.ToString()));
            }
            Context["scaleItems"] = scaleItems;
            //传递
            return enablePriceList;
        }

        private void GetListViewSoure(IHashObjectList enablePriceList)
        {
            int goodsTypeID = pageParams.GetValue<int?>("GoodsTypeID") ?? 0;
            IHashObjectList priceList = new QueryPlan().GetPricePlanList(goodsTypeID);
            // When true, no saved plan is applied, either because the goods type has none or
            // because plan use is switched off in config.
            bool priceEnable = priceList.Count == 0 || ConfigData.GeteValue<int>(ConfigKey.批量调价预案, 0) == 0;
            // True when the price with id 1 is among the editable ones.
            bool basePriceEnabel = enablePriceList.Find("priceid", 1) != null;
            foreach (IHashObject item in enablePriceList)
            {
                int nowPriceID = 9999;
                int opera = 0;
                int precision = 4;
                decimal? value = null;
                if (!priceEnable)
                {
                    IHashObject priceData = priceList.Find("PriceID", item["priceid"]);
                    if (priceData != null)
                    {
                        PricePreset priceDefine = 0;
                        if (Enum.TryParse(priceData["NowPrePrice"].ToString(), out priceDefine))
                        {
                            bool userLimit = Convert.ToBoolean(Context[string.Format("V{0}", EnumDescription.GetFieldText(priceDefine))]);
                            // A saved plan is applied only if the user holds the flag for its
                            // source price. Otherwise the row keeps 9999 and the defaults:
                            // operator 0, precision 4 and no value.
                            nowPriceID = userLimit ? priceData.GetValue<int>("NowPrePrice", 9999) : nowPriceID;
                            opera = userLimit && nowPriceID != 9999 ? priceData.GetValue<int>("Opera", 0) : opera;
                            precision = userLimit && nowPriceID != 9999 ? priceData.GetValue<int>("DigitLen", 4) : precision;
                            value = userLimit && nowPriceID != 9999 ? priceData.GetValue<decimal?>("NumberValue", null) : value;
                        }
                    }
                }
                // When no plan applies, nowPriceID is still 9999, so every row defaults to source
                // price 1 if that price is editable. When a plan applies, a row keeps its plan
                // value or 9999.
                item["NowPrePrice"] = nowPriceID == 9999 & basePriceEnabel & priceEnable ? 1 : nowPriceID;
                item["Opera"] = opera;
                item["DigitLen"] = precision;
                item["NumberValue"] = value;
            }
            Context["dataSource"] = enablePriceList;
        }

        private string GetFumula(object priceList)
        {
            if (!(priceList is IList))
                return string.Empty;
            StringBuilder fumula = new StringBuilder();
            foreach (IHashObject item in (IList)priceList)
            {
                // Rows without NowPrePrice count as 9999 and are skipped.
                int priceid = item.GetValue<int?>("NowPrePrice") ?? 9999;
                if (priceid != 9999)
                {
                    string opera = EnumDescription.GetFieldText((Operators)item.GetValue<int>("Opera", 0));
                    decimal value = item.GetValue<decimal?>("NumberValue") ?? 0;
                    int precision = item.GetValue<int>("DigitLen", Settings.DecimalScale);
                    // Each kept row adds five values: the target id, the source id, the operator
                    // text, the value and the precision. A missing value becomes 0 and a missing
                    // precision falls back to DecimalScale. For example, target 3 from source 1
                    // with value 1.1 and precision 2 gives "3,1,<op>,1.1,2", and the next row
                    // appends a comma and its own five values.
                    fumula.AppendFormat("{0}{1},{2},{3},{4},{5}", fumula.Length > 0 ? "," : string.Empty, item["priceid"], priceid, opera, value, precision);
                }
            }
            return fumula.ToString();
        }

        private IHashObject CreateItem(object id, object text)
        {
            HashObject item = new HashObject();
            item["id"] = id;
            item["text"] = text;
            return item;
        }
    }
}
