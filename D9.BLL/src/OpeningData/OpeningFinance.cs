/*
 * Handles paging for the opening balance sheet. OpeningFinanceBLL replaces the inherited pager
 * with FinancePagerSource, which loads the whole opening result from a stored procedure and totals
 * it itself. DoQuery keeps the loaded DataTable in a field and DoSum reads that cached table, so
 * the summary reflects the last DoQuery call on the same instance. AddSummaryItems then copies
 * every summary pair into the grid's summary collection.
 */
using D9.Interface.Model;
using System;
using System.Collections.Generic;
using D9.DAL.OpeningData;
using Galbenia.Web.Script;
using Galbenia.Task;
using System.Data;
using D9.Common;
using D9.Model.OpeningData;


namespace D9.BLL.OpeningData
{
    [StructureMap.Pluggable("Finance")]
    [AutoCreateDAL]
    public class OpeningFinanceBLL : OpeningDataParent<OpeningFinanceDAL, OpeningFinanceModel>
    {
        public override SpPagerDataSource PageDataSource<T>(T _params)
        {
            // Unlike the base method, this one writes no UserID into the hash; DoQuery passes the
            // user ID to the procedure as a parameter instead.
            return new FinancePagerSource(_params as HashObject);
        }
    }

    /// <summary>
    /// 期初 资产负债表 数据源
    /// </summary>
    [Serializable]
    public class FinancePagerSource : SpPagerDataSource
    {
        DataTable table;
        IHashObject Params;
        /// <summary>
        /// 构造函数
        /// </summary>
        public FinancePagerSource(IHashObject Params)
            : base(SessionManager.ConnectionString)
        {
            this.Params = Params;
        }
        protected override DataTable DoQuery(DbHelper dbHelper, int first, int count)
        {
            // Keeps result column names in the case the procedure returns them, instead of
            // lowering them.
            dbHelper.FieldNameToLower = false;
            dbHelper.AddParameter("@MenuID", Convert.ToInt32(Params["MenuID"]));
            dbHelper.AddParameter("@UserID", SessionManager.UserID);
            // first and count are not passed on, so the procedure's complete result set is
            // returned and cached for DoSum.
            table = dbHelper.ExecuteProcedure("UP_BD_QueryOpeningFinance");//获取期初数据

            return table;
        }


        protected override IHashObject DoSum(DbHelper dbHelper, out int itemCount)
        {
            itemCount = 0;
            decimal _QcBalances = 0;
            if (table != null && table.Rows.Count > 0)
            {
                // The item count is the number of cached rows, not a separate database count.
                itemCount = table.Rows.Count;
            }
            IHashObject hash = new HashObject();
            foreach (DataRow dr in table.Rows)
            {
                // Only rows whose SonNum is 0 add to the total. For example, rows (SonNum 0, 100),
                // (SonNum 2, 300) and (SonNum 0, 50) give QcBalances 150 with itemCount 3.
                if (dr["SonNum"].ToString() == "0")
                {
                    _QcBalances += Convert.ToDecimal(dr["QcBalances"]);
                }
            }
            hash["QcBalances"] = _QcBalances;

            return hash;
        }

        public override void AddSummaryItems(Galbenia.Web.Script.SummaryItemCollection items)
        {
            foreach (KeyValuePair<string, object> kvp in GetSumData())
            {
                items.Add(kvp.Key, kvp.Value);
            }
        }
    }
}
