/*
 * Builds a table for a page: it fills missing parameters with defaults, loads rows from
 * TCMulAtypeBLL and, when the caller passes totals entered earlier, adds a decimal Total column.
 * That column is filled by matching each row's FinanceID. Context then receives the table, the
 * read-only flag, the dialog size, the session's TotalDit setting and a visibility flag from
 * OperatorLimit.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using Galbenia.Task;
using D9.BLL;
using D9.Common;
using D9.BLL.Login;
using D9.BLL.BaseInfo.TCSelector;

namespace D9.Base.TCSelector
{
    /// <summary>
    /// 采购付款管理－新增
    /// </summary>
    public class TCMulAtype : Galbenia.Web.Script.Page
    {
        /// <summary>
        /// 初始化后运行
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            if (pageParams == null)
            {
                pageParams = new HashObject();
            }
            if (!pageParams.ContainsKey(TCMulAtypeFieldNames.PayRecType))
            {
                // PayRecType defaults to TCAtypeFieldValues.P when the caller gives none.
                pageParams[TCMulAtypeFieldNames.PayRecType] = TCAtypeFieldValues.P;
            }
            if (!pageParams.ContainsKey(BaseInfoConst.ReadOnly))
            {
                pageParams[BaseInfoConst.ReadOnly] = false;
            }
            if (!pageParams.ContainsKey(TCMulAtypeFieldNames.IsWeiXin))
            {
                pageParams[TCMulAtypeFieldNames.IsWeiXin] = 0;
            }
            Context[TCMulAtypeFieldNames.GridData] = GetMulAtypeData(pageParams);
            // The cast needs a bool. The default above is a bool, but a caller-supplied value of
            // another type makes the cast throw.
            Context[BaseInfoConst.ReadOnly] = (bool)pageParams[BaseInfoConst.ReadOnly];
            Context[BaseInfoConst.DefaultHeight] = 500;
            Context[BaseInfoConst.DefaultWidth] = 520;
            // TotalDit is taken from the session's D9DitSettingsSession value.
            Context[TCLine_FinanceFieldNames.TotalDit] = D9DitSettingsSession.GetDitSessionValue().TotalDit;
            Context["IsVisible"]=OperatorLimit.GetLimit(1630510);
        }

        private DataTable GetMulAtypeData(IHashObject param)
        {
            DataTable dt = new DataTable();
            if (!param.ContainsKey(ATypeFieldNames.VipCardID))
            {
                // VipCardID defaults to 0 on the same object the page holds, so the default also
                // stays in pageParams.
                param[ATypeFieldNames.VipCardID] = 0;
            }
            TCMulAtypeBLL bll = new TCMulAtypeBLL();
            dt = bll.GetAtypeData(param);
            // The column is added to dt in place; the returned table is not needed here.
            AddTotalData(param,dt);
            return dt;
        }

        /// <summary>
        /// 添加totalPrice列
        /// </summary>
        /// <param name="param"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        private DataTable AddTotalData(IHashObject param,DataTable dt)
        {
            // Without MulAtypeData, the table is returned without a Total column.
            if (!param.ContainsKey(TCLine_FinanceFieldNames.MulAtypeData))
            {
                return dt;
            }
            // MulAtypeData must be an object[] whose items are HashObject entries holding
            // FinanceID and Total.
            object[] totalData = (object[])param[TCLine_FinanceFieldNames.MulAtypeData];
            // An empty array adds no column, the same as when the key is absent.
            if (totalData.Length > 0)
            {
                DataColumn column = new DataColumn(TCLine_FinanceFieldNames.Total, typeof(decimal));
                dt.Columns.Add(column);
                foreach (DataRow row in dt.Rows)
                {
                    // Every entry is checked against every row. For example, a row with FinanceID
                    // 7 and an entry {FinanceID 7, Total 120.5} gets 120.5. If several entries
                    // share a FinanceID, the last one wins; rows with no match keep DBNull.
                    int finaceId = Convert.ToInt32(row[TCAtypeFieldNames.FinanceID].ToString());
                    foreach (HashObject temp in totalData)
                    {
                        if (temp.GetValue<int>(TCAtypeFieldNames.FinanceID) == finaceId)
                        {
                            row[TCLine_FinanceFieldNames.Total] = temp.GetValue<decimal>(TCLine_FinanceFieldNames.Total);
                        }
                    }
                }
            }
            return dt;
        }
    }
}
