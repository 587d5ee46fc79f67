/*
 * Runs UP_MF_CashBankQuery for a period and the session user and keeps the returned table in a
 * field, then totals two of its columns for the report's summary row. DoSum reads the table that
 * DoQuery stored, so DoQuery must run first. AddSummaryItems copies whatever GetSumData yields
 * into the summary collection.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Script;
using D9.Interface.Model;
using System.Data;
using StructureMap;
using D9.BLL;
using D9.Model;
using D9.Model.SysSet;

namespace D9.Report.Accounts
{
    [Serializable]
    public class CashBankPagerSource : SpPagerDataSource
    {
        /// <summary>
        /// NonSerialized, so after the pager is serialized and restored this field is null until
        /// DoQuery runs again.
        /// </summary>
        [NonSerialized]
        private DataTable table;

        public CashBankPagerSource(IHashObject _params)
            : base(SessionManager.ConnectionString)
        {
            queryParams = _params;
        }

        /// <summary>
        /// 现金银行余额表
        /// </summary>
        protected override System.Data.DataTable DoQuery(DbHelper dbHelper, int first, int count)
        {
            // Period falls back to -1 when the parameters lack it. first and count are not passed
            // on, so the procedure's whole result becomes the table.
            dbHelper.AddParameter("@Period", queryParams.GetValue("Period", -1));
            dbHelper.AddParameter("@UserID", SessionManager.UserID);

            table = dbHelper.ExecuteProcedure("UP_MF_CashBankQuery");
            return table;
        }


        /// <summary>
        /// 对Query添加合计数据项：HasSum=true且不是最终结果，如果是最后结果，客户端用的合计数据框架总是根据最终结果数据集合取最后一行为合计行信息
        /// </summary>
        /// <returns></returns>
        protected override IHashObject DoSum(DbHelper dbHelper, out int itemCount)
        {
            itemCount = 0;

            decimal total = 0;
            decimal total2 = 0;
            if (table != null && table.Rows.Count > 0)
            {
                // itemCount is the full row count of the stored table, or stays 0 when nothing was
                // fetched.
                itemCount = table.Rows.Count;

            }

            IHashObject info = new HashObject();

            // When the ReportSum setting is 0, which is also the default if it is unset, an empty
            // hash is returned and nothing is totalled.
            if (D9.BLL.SysSet.ConfigData.GeteValue(ConfigKey.ReportSum, 0) == 0)
            {
                return info;
            }

            foreach (DataRow dr in table.Rows)
            {
                // Only rows whose SonNum text is exactly "0" are added. For example, rows with
                // SonNum 0, 2, 0 and Total 10, 30, 5 give Total 15.
                if (dr["SonNum"].ToString() == "0")
                {
                    total += Convert.ToDecimal(dr["Total"]);
                    total2 += Convert.ToDecimal(dr["BQTotal"]);
                }
            }

            info["Total"] = total;
            info["BQTotal"] = total2;

            return info;
        }


        public override void AddSummaryItems(SummaryItemCollection items)
        {
            foreach (System.Collections.Generic.KeyValuePair<string, Object> item in GetSumData())
            {
                items.Add(item.Key, item.Value);
            }
        }

    }
}
