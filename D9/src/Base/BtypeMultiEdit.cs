/*
 * Backs a page that sets one column of BD_Btype to a single new value for every selected BTypeID
 * in one UPDATE statement. Initialize puts decimal-place settings and a permission-filtered price
 * list into Context. Save maps the numeric DataType to a column and builds the SQL value in one of
 * two ways: for text columns it prepends, appends or replaces quoted text, with quotes doubled by
 * SqlText; for other columns it takes a number that must pass IsSqlNumber. Every ID must also pass
 * IsSqlNumber before the statement runs. Any failed check returns IsSuccess false with a message
 * and writes nothing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galbenia.Web.Script;
using System.Web.Script.Serialization;
using System.Data;
using D9.BLL.BaseInfo;
using D9.BLL;
using D9.Common;
using D9.Interface.Model;
using Galbenia.Web.Ajax;
using Galbenia.Web;
using D9.BLL.Login;

namespace D9.Base
{
    [NeedLogin]
    public class BtypeMultiEdit : Page
    {

        public override void Initialize()
        {
            base.Initialize();
            NewD9Settings dit = D9DitSettingsSession.GetDitSessionValue();
            Context["TaxRateDit"] = dit.TaxRateDit;
            Context["PriceItems"] = BindPriceItems();
            // TaxRateFillZero carries the tax-rate decimal places when IsDiscountZeroFill is on,
            // otherwise 0.
            Context["TaxRateFillZero"] = dit.IsDiscountZeroFill ? dit.TaxRateDit : 0;
        }

        /// <summary>
        /// 绑定价格属性（要根据权限的）
        /// </summary>
        /// <returns></returns>
        private string BindPriceItems()
        {
            List<string> items = new List<string>();
            IHashObjectList list = PriceName.GetCurrentPrice();
            // User ID 1 gets every price from GetCurrentPrice. Any other user gets only prices
            // whose priceid is 1 to 15 and whose matching permission code is granted.
            if (SessionManager.UserID != 1)//1为admin，超管账号，不走权限控制
            {
                // Index priceid - 1 picks the code, so priceid 1 maps to 1131010 and priceid 6 to
                // 1132010. The list order must stay aligned with priceid.
                List<int> nlist = new List<int>() { 1131010, 1131110, 1131210, 1131310, 1131410, 1132010, 1132110, 1132210, 1132310, 1132410, 1132510, 1132610, 1132710, 1132810, 1132910 };//对应价格属性权限的2级编号
                //加载权限
                var hObj = OperatorLimit.GetLimit(OperatorLimit.LimitKey.jurID, nlist.ToArray());
                foreach (var item in list)
                {
                    var priceid = item.GetValue<int>("priceid");
                    // For non-admin users, prices outside 1 to 15 are dropped, which also keeps
                    // nlist[priceid - 1] in range.
                    if (priceid >= 1 && priceid <= 15)  //所有价格属性1，2，3，4，5，PriceID分别对应权限的3级ID
                    {
                        var limit = nlist[priceid - 1];
                        // The permission result is keyed by the code as a string, and a missing
                        // key counts as false. Every code in nlist is positive, so limit > 0 holds
                        // for each of them.
                        if (limit > 0 && hObj.GetValue<bool>(limit.ToString(), false))
                        {
                            items.Add($"{item.GetValue<int>("priceid")}={item.GetValue<string>("displayname", "")}");
                        }
                    }
                }
            }
            else
            {
                foreach (var item in list)
                {
                    items.Add($"{item.GetValue<int>("priceid")}={item.GetValue<string>("displayname", "")}");
                }
            }
            // Produces text like "1=A,3=B", or an empty string when no price is present or
            // permitted.
            return string.Join(",", items.ToArray());
        }

        [WebMethod]
        public IResultData Save(IHashObject obj)
        {
            var paramsData = obj.GetValue<System.Collections.IList>("paramsData");
            var DataType = obj.GetValue<int>("DataType");//数据类型
            // Radio1 wins over Radio2, and when neither is set the mode is 3 (replace). The mode
            // is used only for the text columns, DataType 6 and 7.
            var rdtype = obj.GetValue<bool>("Radio1") ? 1 : obj.GetValue<bool>("Radio2") ? 2 : 3;//修改操作类型

            var result = new ResultData();
            string column = "";//数据列名
            string value = "";//数据值
            // An unknown DataType leaves column and value empty, so IsSqlNumber("") fails below
            // and the save is refused.
            switch (DataType)
            {
                case 1:
                    column = "BtypeTypeID";//往来单位类型
                    // The type must be non-empty; unlike the area or employee IDs, it gets no "0"
                    // fallback.
                    if (string.IsNullOrEmpty(obj.GetValue<string>("BtypeTypeID")))
                    {
                        result.IsSuccess = false;
                        result.CustomData = "类型不能修改为空！";
                        return result;
                    }
                    value = obj.GetValue<string>("BtypeTypeID");
                    break;
                case 2:
                    column = "AreaID";//地区
                    value = string.IsNullOrEmpty(obj.GetValue<string>("AreaID")) ? "0" : obj.GetValue<string>("AreaID");
                    break;
                case 3:
                    column = "PriceLvl";//价格属性
                    // PriceLvl has no fallback, so a missing value fails the number check.
                    value = obj.GetValue<string>("PriceLvl");
                    break;
                case 4:
                    column = "ElyID";//业务员
                    value = string.IsNullOrEmpty(obj.GetValue<string>("ElyID")) ? "0" : obj.GetValue<string>("ElyID");
                    break;
                case 5:
                    column = "PriceTrack";//价格跟踪
                    // The flag is stored as 1 or 0.
                    value = obj.GetValue<bool>("PriceTrack") ? "1" : "0";
                    break;
                case 6:
                    column = "Remark";//备注
                    break;
                case 7:
                    column = "BTypeAbbName";//往来单位简称
                    break;
                case 8:
                    column = "AlertDays";//货款预警
                    value = string.IsNullOrEmpty(obj.GetValue<string>("AlertDays")) ? "0" : obj.GetValue<string>("AlertDays");
                    break;
                case 9:
                    column = "SaleRate";//税率---销售税率
                    // Both tax columns read the same TaxNumber field, and DataType decides which
                    // column receives it.
                    value = string.IsNullOrEmpty(obj.GetValue<string>("TaxNumber")) ? "0" : obj.GetValue<string>("TaxNumber");
                    break;
                case 10:
                    column = "PurchaseRate";//税率---采购税率
                    value = string.IsNullOrEmpty(obj.GetValue<string>("TaxNumber")) ? "0" : obj.GetValue<string>("TaxNumber");
                    break;
                default:
                    break;
            }
            if (new int[] { 6, 7 }.Any(a => a == DataType))
            {
                if (rdtype == 1)
                {
                    // Prepend mode: with Radio1Text "VIP-" and a current Remark of "old", the row
                    // becomes "VIP-old", because + joins the literal to the column's current value
                    // inside the SQL.
                    value = "'" + SqlText(obj.GetValue<string>("Radio1Text")) + "'+" + column;
                }
                else if (rdtype == 2)
                {
                    // Append mode puts the literal after the column's current value.
                    value = column + "+'" + SqlText(obj.GetValue<string>("Radio2Text")) + "'";
                }
                else
                {
                    // Replace mode overwrites the column with the literal alone.
                    value = "'" + SqlText(obj.GetValue<string>("Radio3Text")) + "'";
                }
            }
            else if (!IsSqlNumber(value))
            {
                result.IsSuccess = false;
                result.CustomData = "数据格式不正确！";
                return result;
            }
            string IDList = "";//IDList
            foreach (var item in paramsData)
            {
                var id = (item as IHashObject).GetValue<string>("BTypeID");
                // One ID that fails to parse aborts the whole save before any row is updated.
                if (!IsSqlNumber(id))
                {
                    result.IsSuccess = false;
                    result.CustomData = "数据格式不正确！";
                    return result;
                }
                // IDs 3 and 5 build "3,5,", and the trailing comma is trimmed below to give
                // IN(3,5).
                IDList = IDList + id + ",";
            }
            using (DbHelper db = new DbHelper(SessionManager.ConnectionString))
            {
                // Example: DataType 2 with AreaID "7" produces "update BD_Btype set AreaID = 7
                // where BTypeID IN(3,5);".
                string sql = $@"update BD_Btype set {column} = {value} where BTypeID IN({IDList.TrimEnd(new char[] { ',' })});";
                db.ExecuteNonQuerySQL(sql);
            }

            result.IsSuccess = true;
            result.CustomData = "商品数据修改成功";
            return result;
        }

        /// <summary>
        /// 转义SQL文本中的单引号
        /// </summary>
        private static string SqlText(string text)
        {
            // Null becomes empty, and O'Neil becomes O''Neil so the quote stays inside the SQL
            // literal.
            return (text ?? "").Replace("'", "''");
        }

        /// <summary>
        /// 是否为可直接写入SQL的数字
        /// </summary>
        private static bool IsSqlNumber(string text)
        {
            decimal number;
            // NumberStyles.Float accepts a sign, a decimal point, an exponent and surrounding
            // whitespace, but no thousands separators; the invariant culture makes '.' the decimal
            // mark. So "1.5" and "-2" pass, while "1,5", "" and null fail.
            return decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
        }
    }
}
