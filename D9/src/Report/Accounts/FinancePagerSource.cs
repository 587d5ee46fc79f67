/*
 * A pager that hands the actual query to a callback supplied by the report and totals the Total
 * and BQTotal columns of the result. With NeedFirst true, the first DoQuery returns an empty table
 * and later calls require QueryF2. With NeedFirst false, every call runs the callback. DoSum reads
 * the table saved by the last DoQuery, so it must come after it.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Script;
using D9.Interface.Model;
using System.Data;
using StructureMap;
using D9.BLL;
using D9.Model;

namespace D9.Report.Accounts
{
    [Serializable]
    public class FinancePagerSource : SpPagerDataSource
    {
        [NonSerialized]
        private DataTable table;
        /// <summary>
        /// Receives the DbHelper and queryParams. Its result's Data must be a DataTable, because
        /// DoQuery casts it.
        /// </summary>
        private Func<DbHelper, IHashObject, IResultData> query;
        private bool NeedFirst = true;
        public FinancePagerSource(Func<DbHelper, IHashObject, IResultData> Query,bool NeedFirst)
            : base(SessionManager.ConnectionString)
        {
            query=Query;
            this.NeedFirst = NeedFirst;
        }
        /// <summary>
        /// Consulted only when NeedFirst is true, and cleared on the first call.
        /// </summary>
        bool IsFirst = true;
        /// <summary>
        /// 费用开支统计表
        /// </summary>
        protected override System.Data.DataTable DoQuery(DbHelper dbHelper, int first, int count)
        {
            dbHelper.FieldNameToLower = false;
            IResultData result = ObjectFactory.GetInstance<IResultData>();
            if (NeedFirst)
            {
                if (IsFirst)
                {
                    IsFirst = false;
                    result.IsSuccess = true;
                    table = new DataTable();
                    return table;
                }
                if (!queryParams.ContainsKey("QueryF2"))
                {
                    throw new Exception("请先“查询”之后，再进行相应的操作！");
                }
            }
            table = (DataTable)query(dbHelper, queryParams).Data;
            return table;
        }


        /// <summary>
        /// 对Query添加合计数据项：HasSum=true且不是最终结果，如果是最后结果，客户端用的合计数据框架总是根据最终结果数据集合取最后一行为合计行信息
        /// </summary>
        /// <returns></returns>
        protected override IHashObject DoSum(DbHelper dbHelper,out int itemCount)
        {
            itemCount = 0;
            
            decimal total =0;
            decimal total2 = 0;
            if (table != null && table.Rows.Count > 0)
            {
                // itemCount is the full row count, or stays 0 for a null or empty table.
                itemCount = table.Rows.Count;
               
            }
           
            IHashObject info = new HashObject();

            // A ReportSum value of 0 skips totalling and returns an empty hash.
            if (D9.BLL.SysSet.ConfigData.GeteValue(ConfigKey.ReportSum, 0) == 0)
            {
                return info;
            }

            if (table != null)
            foreach (DataRow dr in table.Rows)
            {
                // Only rows whose SonNum text is "0" count. Convert.ToDecimal throws
                // InvalidCastException if Total or BQTotal holds DBNull.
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
