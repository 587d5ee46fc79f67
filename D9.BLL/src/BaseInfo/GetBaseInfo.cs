/*
 * Looks up display names for one or more base-data ids and writes them into a caller's hash
 * object. GetBaseData first reduces the comma-separated id text to numeric ids with ToIdList. It
 * then picks, by field name, the output key and a SELECT over the matching base table, runs the
 * query on a fresh Task opened from the session connection string, and joins the first column of
 * every row with commas. The original id text is also stored back under the field's own key, so
 * the caller gets both ids and names.
 */
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.BLL.SysSet;
using D9.DAL.BaseInfo;
using D9.Interface.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace D9.BLL.BaseInfo
{
    public class GetBaseInfo
    {

        /// <summary>
        /// 把对应的字段ID转换成对应的名字
        /// </summary>
        /// <param name="resultData"></param>
        /// <param name="dataField"></param>
        /// <param name="dataValue"></param>
        public static void GetBaseData(IHashObject resultData, string dataField,string dataValue)
        {
            // This is the output key for the joined names and differs from dataField, e.g. GoodsID
            // fills GoodsName.
            string fildName = "";
            string spStr = "";
            string idList = ToIdList(dataValue);
            // With no numeric id the query becomes IN (NULL), which matches no row. The name key
            // then ends up as an empty string, instead of the SQL being malformed by an empty
            // list.
            if (idList.Length == 0)
            {
                idList = "NULL";
            }

            switch (dataField)
            { 
                case "GoodsID":    //商品
                    fildName = "GoodsName"; 
                    spStr = "SELECT GoodsName FROM BD_Goods WHERE GoodsID IN (" + idList + ") ORDER BY GoodsNo"; 
                    break;
                case "BTypeID":    //客户
                    fildName = "BTypeName"; 
                    spStr = "SELECT BTypeName FROM BD_Btype WHERE BTypeID IN (" + idList + ") ORDER BY BTypeCode"; 
                    break;
                case "WhsID":   //仓库
                    fildName = "WhsName"; 
                    spStr = "SELECT WhsName FROM BD_Whs WHERE WhsID IN (" + idList + ") ORDER BY WhsNO";
                    break;
                // This is the same warehouse query as WhsID; only the output key differs, so the
                // in and out warehouses of one bill can be resolved side by side.
                case "InWhsID":   //入库仓库
                    fildName = "InWhsName"; 
                    spStr = "SELECT WhsName FROM BD_Whs WHERE WhsID IN (" + idList + ") ORDER BY WhsNO"; 
                    break;
                case "OutWhsID":   //出库仓库
                    fildName = "OutWhsName"; 
                    spStr = "SELECT WhsName FROM BD_Whs WHERE WhsID IN (" + idList + ") ORDER BY WhsNO"; 
                    break;
                case "AreaID":   //客户片
                    fildName = "AreaName";
                    spStr = "SELECT AreaName FROM BD_Area WHERE AreaID IN (" + idList + ") ORDER BY AreaNO";
                    break;
                case "ElyID":    //业务员
                    fildName = "ElyName"; 
                    spStr = "SELECT ElyName FROM BD_Employee WHERE ElyID IN (" + idList + ") ORDER BY ElyCode"; 
                    break;
                case "PICID":    //负责人
                    fildName = "PICName"; 
                    spStr = "SELECT ElyName FROM BD_Employee WHERE ElyID IN (" + idList + ") ORDER BY ElyCode"; 
                    break;
                case "CreatorID":    //制单人
                    fildName = "CreatorName"; 
                    // The column alias has no effect on the result, because rows are read by
                    // position with dr[0].
                    spStr = "SELECT ElyName AS CreatorName FROM BD_Employee WHERE ElyID IN (" + idList + ") ORDER BY ElyCode"; 
                    break;
                case "SignerID":    //签收人
                    fildName = "SignerName"; 
                    spStr = "SELECT ElyName AS SignerName FROM BD_Employee WHERE ElyID IN (" + idList + ") ORDER BY ElyCode"; 
                    break;
                case "FinanceID":    //项目
                    fildName = "FinanceName"; 
                    spStr = "SELECT FinanceName FROM BD_Finance WHERE FinanceID IN (" + idList + ") ORDER BY FinanceNO"; 
                    break;
                case "DeptID":    //部门
                    fildName = "DeptName"; 
                    spStr = "SELECT DeptName FROM BD_Dept WHERE DeptID IN (" + idList + ") ORDER BY DeptCode";
                    
                    break;
                case "BillTypeID":    //单据类型
                    fildName = "BillName"; 
                    spStr = "SELECT BillName FROM PD_BillType WHERE BillTypeID IN (" + idList + ") "; 
                    break;
                case "Period": //期间
                    fildName = "Name";
                    // Adds a fixed row with Period 99999 to the month table so that this value
                    // also resolves to a name.
                    spStr = "SELECT Name FROM (SELECT 99999 AS Period, '期初' AS Name UNION ALL SELECT Period, Name FROM SS_MonthProc) A WHERE A.Period IN  (" + idList + ")";
                    break;
                case "WhsPtID": //库位
                    fildName = "WhsPtName";
                    spStr = "SELECT WhsPtName FROM BD_Whs_Position WHERE WhsPtID IN (" + idList + ")";
                    break;
                case "GoodsTypeID"://商品备注分类
                    fildName = "GoodsTypeName"; spStr = "SELECT TypeName  FROM BD_Goods_Type WHERE GoodsTypeID IN (" + idList + ")";
                    break;
                case "WhsTypeID":
                    fildName = "WhsTypeName"; spStr = "SELECT TypeName FROM BD_Whs_Type WHERE WhsTypeID IN (" + idList + ")";
                    break;
                case "VipCardTypeID":
                    fildName = "VipCardTypeName"; spStr = "SELECT TypeName FROM VS_VipCardType WHERE VipCardTypeID IN (" + idList + ")";
                    break;
            }
            DataTable dt = new DataTable();
            string strBaseData;
                // The Task is disposed as soon as the query returns; the rows are processed
                // afterwards from the DataTable.
                using (Task db = new Task(SessionManager.ConnectionString))
                {

                    dt = db.ExecuteSQL(spStr);

                }
                strBaseData = "";
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Names are appended in the query's ORDER BY order where one is given, not
                        // in the order of the input ids.
                        strBaseData += dr[0].ToString() + ",";
                    }
                    // Drops the trailing comma: rows "A" and "B" build "A,B," and store "A,B".
                    resultData[fildName] = strBaseData.Substring(0, strBaseData.Length - 1);
                }
                else
                {
                    resultData[fildName] = strBaseData;
                }
            // Stores the caller's text unchanged, including any parts that ToIdList dropped.
            resultData[dataField] = dataValue;

           
        }

        /// <summary>
        /// 只保留逗号分隔的数字ID
        /// </summary>
        /// <param name="dataValue"></param>
        /// <returns></returns>
        private static string ToIdList(string dataValue)
        {
            // Parts that are not numbers are dropped, e.g. " 3,x,5 " gives "3,5". If no part
            // parses the result is empty.
            List<string> ids = new List<string>();
            if (!string.IsNullOrEmpty(dataValue))
            {
                foreach (string part in dataValue.Split(','))
                {
                    long id;
                    if (long.TryParse(part.Trim(), out id))
                    {
                        // Reformatting the parsed value normalises the text, e.g. " 007" becomes
                        // "7", so only digits and a leading minus reach the SQL.
                        ids.Add(id.ToString());
                    }
                }
            }
            return string.Join(",", ids.ToArray());
        }

       
    }
}
