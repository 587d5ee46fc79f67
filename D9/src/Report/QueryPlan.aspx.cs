/*
 * Serves saved query plans for report menus and the price-adjustment formulas per goods type, with
 * each method opening its own short-lived Task connection on the session's connection string.
 * Plans are OT_QueryPlan rows owned by the logged-in user and a menu, with one OT_QueryPlanDetail
 * row per stored field. Plan ID 0 is a built-in system plan that is never stored; it cannot be
 * saved or deleted and always counts as existing. Loading a plan passes fields that refer to base
 * records through the operator's access limits before returning them. Price formulas are replaced
 * as a whole for each goods type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using D9.Interface.Model;
using Galbenia.Web.Ajax;
using D9.BLL.BaseInfo;
using StructureMap;
using D9.BLL;
using Galbenia.Task;
using Galbenia.Web.Script;

namespace D9.Report
{
    public class QueryPlan
    {
        private string ConnectionString()
        {
            return SessionManager.ConnectionString;
        }

        #region 查询方案管理

        /// <summary>
        /// 获取方案名称下拉
        /// </summary>
        /// <param name="menuID">菜单ID</param>
        /// <returns></returns>
        public DataTable GetQueryPlan(int menuID)
        {
            DataTable dtResult = new DataTable();
            int userID = SessionManager.GetLoginUser().UserId;
            // Lists only the current user's plans for this menu.
            string queryPlanNameSql = @"SELECT PlanID, PlanName, IsDefault FROM OT_QueryPlan WHERE MenuID = @MenuID AND ElyID = @UserID ";

            using (Task Db = new Task(ConnectionString()))
            {
                Db.AddParameter("@MenuID", menuID);
                Db.AddParameter("@UserID", userID);
                dtResult = Db.ExecuteSQL(queryPlanNameSql);
            }
            //系统方案先放到DataTable里面
            DataRow newRow = dtResult.NewRow();
            newRow["PlanID"] = 0;
            newRow["PlanName"] = "[系统方案]";
            newRow["IsDefault"] = 0;

            dtResult.Rows.InsertAt(newRow, 0);

            return dtResult;
        }

        /// <summary>
        /// 获取对应查询方案的详细设置
        /// </summary>
        /// <param name="planID">方案ID</param>
        /// <returns></returns>
        public IHashObject GetQueryPlanDetail(int planID)
        {
            DataTable dtResult = new DataTable();
            IHashObject hashResult = new HashObject();

            string queryPlanSql = "SELECT DataField, DataValue FROM OT_QueryPlanDetail WHERE PlanID = @PlanID";
            using (Task Db = new Task(ConnectionString()))
            {
                Db.AddParameter("@PlanID", planID);
                dtResult = Db.ExecuteSQL(queryPlanSql);
            }
            string fieldName = "";
            string fieldValue = "";
            foreach (DataRow drw in dtResult.Rows)
            {
                fieldName = drw["DataField"].ToString();
                fieldValue = drw["DataValue"].ToString();
                //基础资料档案按操作员权限过滤
                if (IsBaseType(fieldName))
                {
                    if (fieldName == "WhsID" || fieldName == "InWhsID" || fieldName == "OutWhsID")
                    {
                        fieldValue = BaseLimit(fieldValue, "K");
                    }
                    else if (fieldName == "BTypeID")
                    {
                        fieldValue = BaseLimit(fieldValue, "B");
                    }
                    else if (fieldName == "FinanceID")
                    {
                        fieldValue = BaseLimit(fieldValue, "A");
                    }
                    //仓位
                    if (fieldName == "WhsPtID")
                    {
                        fieldValue = BaseLimit(fieldValue, "KP");
                    }

                    //仓库类型
                    if (fieldName == "WhsTypeID")
                    {
                        fieldValue = BaseLimit(fieldValue, "KT");
                    }
                    // When the limit leaves no IDs, the field is left out of the result; otherwise
                    // GetBaseInfo.GetBaseData receives hashResult, the field name and the
                    // remaining ID list.
                    if (fieldValue != "")
                    {
                        GetBaseInfo.GetBaseData(hashResult, fieldName, fieldValue);
                    }
                }
                else
                {
                    // Other fields are returned as stored text, so booleans come back as "1" or
                    // "0", as SavePlan and AddPlan wrote them.
                    hashResult[fieldName] = fieldValue;
                }
            }

            return hashResult;
        }



        /// <summary>
        /// 基础档案属性限制
        /// </summary>
        /// <param name="baseID">传入的基础档案值</param>
        /// <param name="baseType">基础档案类型 仓库K|往来单位B|账户A|仓位KP|仓库类型KT</param>
        /// <returns></returns>
        private string BaseLimit(string baseID, string baseType)
        {
            DataTable dtResult = new DataTable();
            string strResult = "";
            string strSql = "";
            string strSql2 = "";
            string keysel = "";
            int userID = SessionManager.GetLoginUser().UserId;

            //系统管理员不限制
            if (userID == 1)
            {
                return baseID;
            }

            // Each ID becomes its own parameter: "3,7" gives ids ["3","7"] and inList "@ID0,@ID1";
            // a null input becomes a single empty ID.
            string[] ids = (baseID ?? "").Split(',');
            string inList = string.Join(",", ids.Select((id, n) => "@ID" + n).ToArray());

            if (baseType == "K")
            {
                strSql = "SELECT dbo.UF_BD_IsAllKtypeLimit(@OperatorID)";
                strSql2 = string.Format("SELECT WhsID FROM dbo.UF_BD_KtypeLimit(@OperatorID) WHERE WhsID IN ({0})", inList);
                keysel = "WhsID";
            }
            else if (baseType == "B")
            {
                strSql = "SELECT dbo.UF_BD_IsAllBtypeLimit(@OperatorID)";
                strSql2 = string.Format("SELECT BTypeID FROM dbo.UF_BD_BtypeLimit(@OperatorID) WHERE BTypeID IN ({0})", inList);
                keysel = "BTypeID";
            }
            else if (baseType == "A")
            {
                strSql = "SELECT dbo.UF_BD_IsAllAtypeLimit(@OperatorID)";
                strSql2 = string.Format("SELECT FinanceID FROM dbo.UF_BD_AtypeLimit(@OperatorID) WHERE FinanceID IN ({0})", inList);
                keysel = "FinanceID";
            }
            // KP and KT use the same all-warehouse flag function as K; only the second query
            // differs.
            if (baseType == "KP")
            {
                strSql = "SELECT dbo.UF_BD_IsAllKtypeLimit(@OperatorID)";
                strSql2 = string.Format("SELECT WhsPtID FROM BD_Whs_Position wp INNER JOIN dbo.UF_BD_KtypeLimit(@OperatorID) w ON wp.WhsID = w.WhsID WHERE WhsPtID IN ({0})", inList);
                keysel = "WhsPtID";
            }
            if (baseType == "KT")
            {
                strSql = "SELECT dbo.UF_BD_IsAllKtypeLimit(@OperatorID)";
                strSql2 = string.Format("SELECT WhsTypeID FROM dbo.UF_BD_KtypeTypeLimit(@OperatorID) WHERE WhsTypeID IN ({0})", inList);
                keysel = "WhsTypeID";
            }
            using (Task Db = new Task(ConnectionString()))
            {
                Db.AddParameter("@OperatorID", userID);
                dtResult = Db.ExecuteSQL(strSql);
            }
            //特殊情况
            if (Convert.ToInt16(dtResult.Rows[0][0]) == 2)
            {
                return baseID;
            }
            //无限制
            if (Convert.ToInt16(dtResult.Rows[0][0]) == 0)
            {
                return "";
            }
            using (Task Db = new Task(ConnectionString()))
            {
                Db.AddParameter("@OperatorID", userID);
                for (int n = 0; n < ids.Length; n++)
                {
                    // Values are trimmed, so "3, 7" matches the same IDs as "3,7".
                    Db.AddParameter("@ID" + n, ids[n].Trim());
                }
                dtResult = Db.ExecuteSQL(strSql2);
            }
            // With no permitted IDs the result is an empty string, which GetQueryPlanDetail treats
            // as dropping the field.
            if (dtResult.Rows.Count == 0)
            {
                return "";
            }
            foreach (DataRow drw in dtResult.Rows)
            {
                strResult += ", " + drw[keysel].ToString();
            }
            // Drops only the first comma: permitted rows 3 and 7 build ", 3, 7" and return " 3,
            // 7".
            return strResult.Substring(1, strResult.Length - 1);
        }

        /// <summary>
        /// 设为默认方案
        /// </summary>
        /// <param name="planID">查询方案ID</param>
        /// <param name="menuID">菜单ID</param>
        /// <returns></returns>
        public IResultData DefaultPlan(int planID, int menuID)
        {
            IResultData result = new ResultData();

            // IsExistsPlan is true for ID 0, so choosing the system plan always succeeds.
            if (IsExistsPlan(planID))
            {
                string strSql = "";
                if (planID == 0)
                {
                    // For the system plan, every one of the user's plans on this menu loses its
                    // default flag, so none is marked.
                    strSql = "UPDATE dbo.OT_QueryPlan SET IsDefault = 0 WHERE MenuID = @MenuID  AND ElyID = @UserID";
                }
                else
                {
                    // One statement sets the chosen plan to 1 and all the user's other plans on
                    // this menu to 0, so at most one stays the default.
                    strSql = "UPDATE OT_QueryPlan SET IsDefault = CASE PlanID WHEN @PlanID THEN 1 ELSE 0 END WHERE MenuID = @MenuID AND ElyID = @UserID";
                }
                int userID = SessionManager.GetLoginUser().UserId;
                using (Task Db = new Task(ConnectionString()))
                {
                    Db.AddParameter("@PlanID", planID);
                    Db.AddParameter("@MenuID", menuID);
                    Db.AddParameter("@UserID", userID);
                    Db.ExecuteNonQuerySQL(strSql);
                }
                result.IsSuccess = true;
                result.CustomData = "默认查询方案设置成功";
            }
            else
            {
                result.IsSuccess = false;
                result.CustomData = "查询方案已被删除，不能设为默认";
            }

            return result;
        }

        /// <summary>
        /// 删除查询方案
        /// </summary>
        /// <param name="planID">查询方案ID</param>
        /// <returns></returns>
        public IResultData DelPlan(int planID)
        {
            IResultData result = new ResultData();
            if (IsSysPlan(planID))
            {
                result.IsSuccess = false;
                result.CustomData = "系统查询方案不允许删除";
                return result;
            }
            StringBuilder sql = new StringBuilder();

            // Details are removed only when the plan belongs to the current user. The EXISTS test
            // needs the parent row to still be there, so the two deletes must stay in this order.
            sql.Append(" DELETE FROM OT_QueryPlanDetail WHERE PlanID = @PlanID AND EXISTS (SELECT 1 FROM OT_QueryPlan WHERE PlanID = @PlanID AND ElyID = @UserID)");
            // A plan ID that does not belong to the user matches no rows in either delete.
            sql.Append(" DELETE FROM OT_QueryPlan WHERE PlanID = @PlanID AND ElyID = @UserID");

            using (Task Db = new Task(ConnectionString()))
            {
                Db.AddParameter("@PlanID", planID);
                Db.AddParameter("@UserID", SessionManager.GetLoginUser().UserId);
                Db.ExecuteNonQuerySQL(sql.ToString());
            }

            result.IsSuccess = true;
            result.CustomData = "查询方案删除成功";

            return result;
        }

        /// <summary>
        /// 修改查询方案
        /// </summary>
        /// <param name="param">查询方案设定</param>
        /// <param name="planID">查询方案ID</param>
        /// <returns>return</returns>
        public IResultData SavePlan(IHashObject param, int planID)
        {
            IResultData result = new ResultData();
            if (IsSysPlan(planID))
            {
                result.IsSuccess = false;
                result.CustomData = "该查询方案是系统方案，不能修改保存";
                return result;
            }

            if (!IsExistsPlan(planID))
            {
                result.IsSuccess = false;
                result.CustomData = "该查询方案已被删除，不能保存修改";
                return result;
            }

            string fieldValue = "";
            int index = 0;
            IDictionary<string, object> sqlParams = new Dictionary<string, object>();

            StringBuilder strSql = new StringBuilder();
            // Existing details are removed and rewritten, so keys missing from param drop out of
            // the plan; planID is an int and is formatted straight into the text.
            strSql.Append(string.Format(" DELETE FROM OT_QueryPlanDetail WHERE PlanID = {0}", planID));

            foreach (string key in param.Keys)
            {
                // PlanID and PlanName are plan header values, not detail fields.
                if (key == "PlanID" || key == "PlanName")
                {
                    continue;
                }
                fieldValue = PlanFieldValue(param, key);
                // Null and empty values are not stored; "true" and "false" in any letter case
                // become "1" and "0".
                if (fieldValue != null && fieldValue != "")
                {
                    if (fieldValue.ToLower() == "true")
                    {
                        fieldValue = "1";
                    }
                    else if (fieldValue.ToLower() == "false")
                    {
                        fieldValue = "0";
                    }

                    // Each stored field gets numbered parameters; for example, the third stored
                    // key uses @DataField2 and @DataValue2.
                    strSql.Append(string.Format(" INSERT INTO dbo.OT_QueryPlanDetail( PlanID ,DataField ,DataValue ) VALUES ({0},@DataField{1},@DataValue{1})", planID, index));
                    sqlParams["@DataField" + index] = key;
                    sqlParams["@DataValue" + index] = fieldValue;
                    index++;
                }

            }

            // All parameters are added before the single batch runs, so the delete and the inserts
            // reach the database together.
            using (Task Db = new Task(ConnectionString()))
            {
                foreach (KeyValuePair<string, object> sqlParam in sqlParams)
                {
                    Db.AddParameter(sqlParam.Key, sqlParam.Value);
                }
                Db.ExecuteNonQuerySQL(strSql.ToString());
            }
            result.IsSuccess = true;
            result.CustomData = "查询方案保存成功";

            return result;
        }

        /// <summary>
        /// 新增方案
        /// </summary>
        /// <param name="param">查询条件</param>
        /// <param name="planName">新增方案名称</param>
        /// <param name="menuID">菜单ID</param>
        /// <returns></returns>
        public IResultData AddPlan(IHashObject param, string planName, int menuID)
        {
            IResultData result = new ResultData();
            // Only an exact empty string is rejected here; IsRepeat also refuses the system plan's
            // display name.
            if (planName == "")
            {
                result.IsSuccess = false;
                result.CustomData = "查询方案名称为空，不能新增";
                return result;
            }

            if (IsRepeat(planName, menuID))
            {
                result.IsSuccess = false;
                result.CustomData = "查询方案名称重复，不能新增";
                return result;
            }

            string fieldValue = "";
            int userID = SessionManager.GetLoginUser().UserId;
            int index = 0;
            IDictionary<string, object> sqlParams = new Dictionary<string, object>();
            StringBuilder strSql = new StringBuilder();

            strSql.Append("DECLARE @PlanID INT = 0 ");
            // userID and menuID are ints formatted into the text; only the plan name is passed as
            // a parameter.
            strSql.Append(string.Format(" INSERT INTO OT_QueryPlan ( ElyID, MenuID, PlanName, IsDefault )VALUES({0},{1},@PlanName,0)", userID, menuID));
            sqlParams["@PlanName"] = planName;
            // @@IDENTITY takes the new plan's generated ID, so the detail inserts below can refer
            // to it as @PlanID within the same batch.
            strSql.Append("SET @PlanID = @@IDENTITY");

            foreach (string key in param.Keys)
            {
                if (key == "PlanID" || key == "PlanName")
                {
                    continue;
                }
                fieldValue = PlanFieldValue(param, key);
                if (fieldValue != null && fieldValue != "")
                {
                    if (fieldValue.ToLower() == "true")
                    {
                        fieldValue = "1";
                    }
                    else if (fieldValue.ToLower() == "false")
                    {
                        fieldValue = "0";
                    }

                    // Values are handled as in SavePlan, but each row links to the new plan
                    // through @PlanID.
                    strSql.Append(string.Format(" INSERT INTO OT_QueryPlanDetail( PlanID ,DataField ,DataValue) VALUES (@PlanID,@DataField{0},@DataValue{0})", index));
                    sqlParams["@DataField" + index] = key;
                    sqlParams["@DataValue" + index] = fieldValue;
                    index++;
                }
            }
            using (Task Db = new Task(ConnectionString()))
            {
                foreach (KeyValuePair<string, object> sqlParam in sqlParams)
                {
                    Db.AddParameter(sqlParam.Key, sqlParam.Value);
                }
                Db.ExecuteNonQuerySQL(strSql.ToString());
            }

            result.IsSuccess = true;
            result.CustomData = "查询方案新增成功";

            return result;
        }

        /// <summary>
        /// 新增方案时判断方案是否重复
        /// </summary>
        /// <param name="planName">方案名称</param>
        /// <param name="menuID">菜单ID</param>
        /// <returns></returns>
        private bool IsRepeat(string planName, int menuID)
        {
            // The reserved system plan name always counts as a repeat, so a user plan cannot take
            // that name.
            if (planName == "[系统方案]")
            {
                return true;
            }
            string isRepeatSql = @"SELECT 1 FROM OT_QueryPlan WHERE PlanName = @PlanName AND ElyID = @ElyID AND MenuID = @MenuID";
            int userID = SessionManager.GetLoginUser().UserId;

            DataTable dtResult = new DataTable();

            using (Task Db = new Task(ConnectionString()))
            {
                Db.AddParameter("@PlanName", planName);
                Db.AddParameter("@ElyID", userID);
                Db.AddParameter("@MenuID", menuID);
                dtResult = Db.ExecuteSQL(isRepeatSql);
            }

            // True only when exactly one plan with this name exists for this user and menu.
            return dtResult.Rows.Count == 1;
        }

        /// <summary>
        /// 方案明细的值：数组以逗号连接，其它按文本
        /// </summary>
        private static string PlanFieldValue(IHashObject param, string key)
        {
            // Non-array values are read as strings; arrays are joined with commas, so [3, 7]
            // becomes "3,7" and an empty array becomes "".
            if (!(param.GetValue<object>(key) is Array))
            {
                return param.GetValue<string>(key);
            }
            Array arry = param.GetValue<Array>(key);
            string fieldValue = string.Empty;
            for (int i = 0; i < arry.Length; i++)
            {
                // Elements are read through an object[] cast, and each is converted with ToString.
                fieldValue = fieldValue + ((object[])arry)[i].ToString() + ",";
            }
            // Removes the trailing comma added after the last element.
            return fieldValue.Length == 0 ? "" : fieldValue.Substring(0, fieldValue.Length - 1);
        }

        /// <summary>
        /// 根据查询方案ID判断方案是否存在
        /// </summary>
        /// <param name="planID">方案ID</param>
        private bool IsExistsPlan(int planID)
        {
            // The system plan is never stored, so it always counts as existing.
            if (planID == 0)
            {
                return true;
            }
            string checkExistsSql = @"SELECT 1 FROM OT_QueryPlan WHERE PlanID = @PlanID AND ElyID = @UserID";

            DataTable dtResult = new DataTable();

            using (Task Db = new Task(ConnectionString()))
            {
                Db.AddParameter("@PlanID", planID);
                Db.AddParameter("@UserID", SessionManager.GetLoginUser().UserId);
                dtResult = Db.ExecuteSQL(checkExistsSql);
            }
            // Also checks ownership, so another user's plan with this ID counts as missing.
            return dtResult.Rows.Count == 1;
        }

        /// <summary>
        /// 是否是系统方案
        /// </summary>
        /// <param name="planID">方案ID</param>
        private bool IsSysPlan(int planID)
        {
            return planID == 0;
        }

        /// <summary>
        /// 是否是基础档案的字段
        /// </summary>
        /// <param name="dataField">字段名</param>
        private bool IsBaseType(string dataField)
        {
            // GetQueryPlanDetail treats these fields as references to base records rather than
            // plain values.
            return dataField == "GoodsID" || //商品
                   dataField == "BTypeID" || //往来单位
                   dataField == "WhsID" || //仓库
                   dataField == "InWhsID" || //调入仓库
                   dataField == "OutWhsID" || //调出仓库
                   dataField == "AreaID" || //商圈
                   dataField == "ElyID" || //业务员
                   dataField == "PICID" || //经手人
                   dataField == "CreatorID" || //制单人
                   dataField == "SignerID" || //签收人
                   dataField == "DeptID" || //往来单位部门
                   dataField == "BillTypeID" || //单据类型

                   //主要用于库存月报表
                   dataField == "Period" || //会计年月
                   dataField == "WhsPtID" ||   //仓位
                   dataField == "GoodsTypeID" ||  //商品类型
                   dataField == "WhsTypeID" ||   //仓库类型
                   dataField == "VipCardTypeID" || //会员卡类型档案
                   dataField == "FinanceID"; //财务账户档案
        }
        #endregion


        #region 调价公式

        /// <summary>
        /// 保存调价公式
        /// </summary>
        /// <param name="param">参数</param>
        /// <returns></returns>
        public IResultData SavePricePlan(IHashObject param)
        {
            IResultData result = new ResultData();
            StringBuilder sql = new StringBuilder();
            IDictionary<string, object> sqlParams = new Dictionary<string, object>();
            // A missing goods type becomes 0, and that type's formulas are deleted before the new
            // ones are inserted.
            int goodsTypeID = param.GetValue<int?>("GoodsTypeID") ?? 0;
            sql.Append(string.Format(" DELETE FROM dbo.PD_PricePlan WHERE GoodsTypeID = {0} ", goodsTypeID));
            // Remembers where the INSERT header starts, so it can be cut off when no row is added.
            int insertStart = sql.Length;
            sql.Append(
                " INSERT INTO dbo.PD_PricePlan( TargetPriceID ,SourcePriceID ,SignMark ,SianValue ,Precision ,Creator ,CreateTime, GoodsTypeID) VALUES ");
            int userID = SessionManager.GetLoginUser().UserId;
            int k = 1;
            foreach (IHashObject drw in param["priceList"] as IList)
            {
                // Rows without a source price (NowPrePrice null, read as 9999) are skipped.
                int sourcePriceID = drw.GetValue<int?>("NowPrePrice") ?? 9999;
                if (sourcePriceID != 9999)
                {
                    // Missing values default to sign 0, value 0 and Settings.DecimalScale decimal
                    // places.
                    int signMark = drw.GetValue("Opera", 0);
                    decimal decimalVal = drw.GetValue<decimal?>("NumberValue") ?? decimal.Zero;
                    int precision = drw.GetValue("DigitLen", Settings.DecimalScale);
                    // The first row has no leading comma, and k numbers both the rows and the
                    // target-price parameters, so two kept rows use @PriceID1 and @PriceID2. All
                    // other values are formatted directly into the text.
                    sql.Append(string.Format(" {0}({1},{2},{3},{4},{5},{6},GETDATE(),{7}) ", k > 1 ? "," : string.Empty, "@PriceID" + k, sourcePriceID, signMark, decimalVal, precision, userID, goodsTypeID));
                    sqlParams["@PriceID" + k] = drw["priceid"];
                    k += 1;
                }
            }
            // With no kept rows, the SQL is cut back to the DELETE alone, so saving an empty list
            // clears that goods type's formulas.
            if (k == 1)
            {
                sql.Length = insertStart;
            }

            using (Task Db = new Task(ConnectionString()))
            {
                foreach (KeyValuePair<string, object> sqlParam in sqlParams)
                {
                    Db.AddParameter(sqlParam.Key, sqlParam.Value);
                }
                Db.ExecuteNonQuerySQL(sql.ToString());
            }

            result.IsSuccess = true;
            result.CustomData = "调价公式保存成功";
            return result;
        }

        /// <summary>
        /// 查询调价公式列表
        /// </summary>
        /// <param name="GoodsTypeID">商品类型ID</param>
        /// <returns></returns>
        public IHashObjectList GetPricePlanList(int GoodsTypeID)
        {
            IHashObjectList data = null;
            // Columns are aliased to the names the price rows carry in SavePricePlan, apart from
            // Creator and CreateTime.
            string sql =
                     @"SELECT TargetPriceID AS PriceID,SourcePriceID AS NowPrePrice,SignMark AS Opera,SianValue AS NumberValue,Precision AS DigitLen,Creator,CreateTime FROM dbo.PD_PricePlan WHERE GoodsTypeID = @GoodsTypeID";
            using (Task Db = new Task(ConnectionString()))
            {
                Db.AddParameter("@GoodsTypeID", GoodsTypeID);
                var ret = Db.Select(sql);
                // A null result is replaced by an empty list, so callers always get a list.
                if (ret == null)
                {
                    ret = new HashObjectList();
                }
                data = ret;
            }
            return data;
        }

        #endregion
    }
}
