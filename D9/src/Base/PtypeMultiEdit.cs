/*
 * Sets one column of BD_Goods to a new value for every selected GoodsID in a single UPDATE.
 * DataType picks the column. Text columns take a prepend, append or replace value with quotes
 * doubled, and all other columns need a value that parses as a decimal. Every GoodsID must parse
 * before the statement runs, and any failed check returns IsSuccess false with a message.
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

namespace D9.Base
{
    [NeedLogin]
    public class PtypeMultiEdit : Page
    {

        public override void Initialize()
        {
            base.Initialize();
            NewD9Settings dit = D9DitSettingsSession.GetDitSessionValue();
            Context["TaxRateDit"] = dit.TaxRateDit;
            // Only decimal-place settings go to Context here; this page loads no price list.
            Context["TaxRateFillZero"] = dit.IsDiscountZeroFill ? dit.TaxRateDit : 0;
        }

        [WebMethod]
        public IResultData Save(IHashObject obj)
        {
            var paramsData = obj.GetValue<System.Collections.IList>("paramsData");
            var DataType = obj.GetValue<int>("DataType");//数据类型
            // Radio1 wins over Radio2, and when neither is set the mode is 3 (replace).
            var rdtype = obj.GetValue<bool>("Radio1") ? 1 : obj.GetValue<bool>("Radio2") ? 2 : 3;//修改操作类型

            var result = new ResultData();
            string column = "";//数据列名
            string value = "";//数据值
            // A DataType outside 1 to 13 leaves column and value empty, so the number check
            // refuses the save.
            switch (DataType)
            {
                case 1:
                    column = "GoodsAbbName";//商品简称
                    break;
                case 2:
                    column = "GoodsTypeID";//商品类型
                    // The goods type must be non-empty, with no "0" fallback.
                    if (string.IsNullOrEmpty(obj.GetValue<string>("GoodsTypeID")))
                    {
                        result.IsSuccess = false;
                        result.CustomData = "商品类型不能修改为空！";
                        return result;
                    }
                    value = obj.GetValue<string>("GoodsTypeID");
                    break;
                case 3:
                    column = "DefaultTax";//默认采购税率
                    value = string.IsNullOrEmpty(obj.GetValue<string>("DefaultTax")) ? "0" : obj.GetValue<string>("DefaultTax");
                    break;
                case 4:
                    column = "Model";//型号
                    break;
                case 5:
                    column = "Spec";//规格
                    break;
                case 6:
                    column = "Spell";//拼音
                    break;
                case 7:
                    column = "Brand";//品牌
                    break;
                case 8:
                    column = "KG";//克重
                    value = string.IsNullOrEmpty(obj.GetValue<string>("KG")) ? "0" : obj.GetValue<string>("KG");
                    break;
                case 9:
                    column = "Place";//产地
                    break;
                case 10:
                    column = "PIC";//图片路径
                    break;
                case 11:
                    column = "ValidDays";//保质期
                    // ValidDays and NearbyDays both read NumberDays; DataType picks which column
                    // gets the value.
                    value = string.IsNullOrEmpty(obj.GetValue<string>("NumberDays")) ? "0" : obj.GetValue<string>("NumberDays");
                    break;
                case 12:
                    column = "NearbyDays";//保质期近期预警天数
                    value = string.IsNullOrEmpty(obj.GetValue<string>("NumberDays")) ? "0" : obj.GetValue<string>("NumberDays");
                    break;
                case 13:
                    column = "Remark";//备注
                    break;
                default:
                    break;
            }
            // Text columns are 1, 4, 5, 6, 7, 9, 10 and 13; DataType 2, 3, 8, 11 and 12 take the
            // numeric path.
            if (new int[] { 1,4, 5, 6, 7, 9, 10, 13 }.Any(a => a == DataType))
            {
                if (rdtype == 1)
                {
                    // Prepend mode: with Spec "500g" and Radio1Text "New ", the row becomes "New
                    // 500g".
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
                var id = (item as IHashObject).GetValue<string>("GoodsID");
                // One GoodsID that fails to parse aborts the save before any row is touched.
                if (!IsSqlNumber(id))
                {
                    result.IsSuccess = false;
                    result.CustomData = "数据格式不正确！";
                    return result;
                }
                IDList = IDList + id + ",";
            }
            using (DbHelper db = new DbHelper(SessionManager.ConnectionString))
            {
                // Example: DataType 8 with KG "0.5" and IDs 12 and 40 produces "update BD_Goods
                // set KG = 0.5 where GoodsID IN(12,40);".
                string sql = $@"update BD_Goods set {column} = {value} where GoodsID IN({IDList.TrimEnd(new char[] { ',' })});";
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
            // Null becomes empty, and each single quote is doubled.
            return (text ?? "").Replace("'", "''");
        }

        /// <summary>
        /// 是否为可直接写入SQL的数字
        /// </summary>
        private static bool IsSqlNumber(string text)
        {
            decimal number;
            // Uses the invariant culture with '.' decimals, allows a sign and an exponent, rejects
            // thousands separators, and fails on null or empty.
            return decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
        }
    }
}
