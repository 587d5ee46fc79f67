/*
 * A paging data source that runs no SQL of its own. GetItemList serves the rows held in
 * queryParams under "data". When "sortcolumn" is given, it sorts them ascending or descending by
 * that column according to "sorttype". ExpandColumn adds one grid column per goods property value
 * when ExpandFlag is 1, looking up the names in BD_Goods_Ppt2. GetItemCount returns 0, and the
 * summary and prepare hooks do nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using D9.BLL.SysSet;
using D9.BLL.Bill.Stock;
using D9.Common;
using Galbenia.Web.Script;
using D9.Model;
using Galbenia.Task;
using D9.Model.Bill;
using D9.BLL;
namespace D9.Bill
{
    /// <summary>
    /// 可排序、可展开属性列的分页数据源
    /// </summary>
    [Serializable]
    internal class ColumnExpandQueryPager : SqlPagerDataSource<HashObject>, IPagerDataColumnExpand
    {
        /// <summary>
        /// A null SQL text is passed to the base, since rows come from queryParams rather than a
        /// query.
        /// </summary>
        public ColumnExpandQueryPager(IHashObject param)
            : base((string)null)
        {
        }

        public override int GetItemCount()
        {
            return 0;
        }

        public override object GetItemList(int first, int count)
        {
            // Without a "data" entry the result is null, not an empty list.
            if (!queryParams.ContainsKey("data"))
            {
                return null;
            }
            // Every element of "data" must be an IHashObject; the cast below throws on any other
            // type.
            List<object> rows = queryParams.GetValue<object[]>("data").ToList();
            List<IHashObject> items = new List<IHashObject>();
            List<IHashObject> sortedItems = new List<IHashObject>();
            // After the loop this holds the runtime type of the last non-null sort value found, or
            // string if none was found.
            Type sortType = typeof(string);
            int index = 0;
            foreach (object row in rows)
            {
                items.Add((IHashObject)row);
                if (queryParams.ContainsKey("sortcolumn") && items[index].ContainsKey(queryParams.GetValue<string>("sortcolumn")))
                {
                    IHashObject item = items[index];
                    if (item[queryParams.GetValue<string>("sortcolumn")] != null)
                    {
                        sortType = item[queryParams.GetValue<string>("sortcolumn")].GetType();
                    }
                }
                else if (queryParams.ContainsKey("sortcolumn") && !items[index].ContainsKey(queryParams.GetValue<string>("sortcolumn")))
                {
                    //缺少排序列时补空值
                    items[index][queryParams.GetValue<string>("sortcolumn")] = null;
                }
                index++;
            }
            if (queryParams.ContainsKey("sortcolumn"))
            {
                // OrderBy uses the default object comparer, so the keys must be mutually
                // comparable, and nulls sort first. For example, sort values 3, null and 1 with
                // sorttype true give the order null, 1, 3.
                Func<IHashObject, object> sortKey = item => item.ContainsKey(queryParams.GetValue<string>("sortcolumn"))
                    ? item[queryParams.GetValue<string>("sortcolumn")]
                    : Activator.CreateInstance(sortType);
                //sorttype为true时升序，否则降序
                if (queryParams.GetValue<bool>("sorttype"))
                {
                    sortedItems = items.OrderBy(sortKey).ToList();
                }
                else
                {
                    sortedItems = items.OrderByDescending(sortKey).ToList();
                }
            }
            else
            {
                // With no sort column, rows keep the order in which they arrived in "data".
                sortedItems = items;
            }
            return sortedItems;
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
        }

        /// <summary>
        /// 根据属性值取属性名称
        /// </summary>
        public DataTable GetPpt2Name(string pptvalues)
        {
            // The comma-separated pptvalues string is passed to UF_OT_Split with ',' as the
            // separator, and its column a is matched against Value. Rows are returned in PPt2ID
            // order, and that order becomes the column order.
            string sql = "SELECT distinct PPt2ID,PptNO,Value ,Remark from BD_Goods_Ppt2 where Value in (select a from  [dbo].[UF_OT_Split](@pptvalues,','))   order by PPt2ID";
            using (Galbenia.Task.Task task = new Galbenia.Task.Task(SessionManager.ConnectionString))
            {
                // A null pptvalues is sent as an empty string.
                task.AddParameter("@pptvalues", pptvalues ?? string.Empty);
                return task.ExecuteSQL(sql);
            }
        }

        /// <summary>
        /// Each property row becomes one column: its caption is Value, and its data and report
        /// field is "ppt" followed by PPt2ID. For example, PPt2ID 7 with Value Red gives caption
        /// Red and field ppt7, so row data must use keys of that form.
        /// </summary>
        public void ExpandColumn(ColumnExpandInfo info)
        {
            if (queryParams.GetValue<int>("ExpandFlag", 0) == 1)
            {
                DataTable pptTable = GetPpt2Name(queryParams.GetValue<string>("pptvalues", ""));
                info.Name = "ppt";
                int index = 0;
                foreach (DataRow row in pptTable.Rows)
                {
                    info.Captions.Add(row["Value"].ToString());
                    info.DataFields.Add("ppt" + row["PPt2ID"].ToString());
                    info.ReportFields.Add("ppt" + row["PPt2ID"].ToString());
                    index++;
                }
            }
        }

        /// <summary>
        /// Left empty because no SQL is prepared; the data already sits in queryParams.
        /// </summary>
        protected override void DoPrepare(DbHelper dbHelper, SqlPagerParams pagerParams)
        {
        }
    }
}
