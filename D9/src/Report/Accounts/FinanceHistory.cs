/*
 * Provides a history report whose columns come entirely from UP_MF_FinanceHistory.
 * InitializeContext copies FinanceID from the page parameters so that GetSysPlan can offer it as a
 * default. The nested pager returns an empty table on its first DoQuery and demands QueryF2
 * afterwards. It fills in missing FinanceID, Period and ComContent before passing the whole hash
 * to the procedure. ExpandColumn then turns each returned column other than FinanceID, FinanceCode
 * and FinanceName into a caption and data field.
 */
using System;
using Galbenia.Web.Script;
using Galbenia.Task;
using D9.Interface.Model;
using System.Data;
using StructureMap;
using D9.BLL;

namespace D9.Report.Accounts
{
    public class FinanceHistory : ReportParent
    {
        protected string financeID = "";

        public override void  InitializeContext()
        {
            // Empty when FinanceID is absent. GetSysPlan reads this field, so it carries the value
            // only after InitializeContext has run.
            financeID = pageParams.GetValue("FinanceID","");
        }
        public override IPagerDataSource DataSource(string conString)
        {
            return new ColumnExpandPagerPagerQueryPager(pageParams, true);
           
        }

        public override void InitializeQuery(Task task)
        {
        }

        public override IHashObject GetSysPlan()
        {
            IHashObject param = new HashObject();
            param["ComContent"] = 0;
            param["FinanceID"] = financeID;
            return param;
        }

        protected override int GetMenuId()
        {
            return 3537;
        }


        /// <summary>
        /// 分类统计
        /// </summary>
        [Serializable]
        public class ColumnExpandPagerPagerQueryPager : DbPagerDataSource, Galbenia.Web.Script.IPagerDataColumnExpand
        {
            private bool _firstEx = false;

            private DataTable dt;

            public ColumnExpandPagerPagerQueryPager(IHashObject param, bool firstEx)
                : base(SessionManager.ConnectionString)
            {
                this.FieldNameIgnoreCase = false;
                this.queryParams = param;
                _firstEx = firstEx;
            }

            /// <summary>
            /// This DoQuery gets no first/count, so no paging values are set and the procedure's
            /// whole result is returned.
            /// </summary>
            protected override DataTable DoQuery(DbHelper dbHelper)
            {
                if (_firstEx)
                {
                    dt = new DataTable();
                    _firstEx = false;
                    return dt;
                }


                if (!queryParams.ContainsKey("QueryF2"))
                {
                    throw new Exception("请先“查询”之后，再进行相应的操作！");
                }
                dt = GetReportData(queryParams);
                return dt;
            }

            public override void SetQueryParams(IHashObject queryParams)
            {
                base.SetQueryParams(queryParams);
            }

            public void ExpandColumn(Galbenia.Web.Script.ColumnExpandInfo info)
            {
                // Overwrites the group name with Total, whatever name was passed in.
                info.Name = "Total";
                //循环所有字段列
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    //获取字段列名
                    string[] hdCol = new string[] {"FinanceID", "FinanceCode","FinanceName" };
                    string col = dt.Columns[i].ColumnName.ToString();
                    // Columns named FinanceID, FinanceCode or FinanceName are skipped. Each other
                    // column becomes a caption with two trailing spaces and a data field of the
                    // same name, in table order.
                    if(Array.IndexOf(hdCol, col)<0)
                    {
                        //添加列信息到列表
                        info.Captions.Add(col + "  ");
                        info.DataFields.Add(string.Format("{0}", col));
                    }
                }
            }

            public DataTable GetReportData(IHashObject param)
            {
                DataTable result = new DataTable();
                if (!param.ContainsKey("FinanceID"))
                {
                    // Missing keys are written into the caller's hash itself, so they remain in
                    // queryParams after this call.
                    param["FinanceID"] = "";
                }
                if (!param.ContainsKey("Period"))
                {
                    param["Period"] = "";
                }
                if (!param.ContainsKey("ComContent"))
                {
                    param["ComContent"] = 0;
                }

                // OperatorID is overwritten with the logged-in user's id on every call.
                param["OperatorID"] = SessionManager.GetLoginUser().UserId;

                using (Task task = new Task(SessionManager.ConnectionString))
                {
                    // Procedure parameters come from the hash as a whole rather than from separate
                    // AddParameter calls.
                    result = task.ExecuteProcedure("UP_MF_FinanceHistory", param);
                }

                return result;
            }
        }


    }
}
