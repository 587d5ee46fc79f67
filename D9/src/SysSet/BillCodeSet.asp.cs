/*
 * Serves the bill numbering settings page. Initialize gives the grid a GDataSource, whose query
 * lists numbering rows joined to their bill names and filtered by a chosen bill group. SaveData
 * writes the edited rows back through BillCodeSetDAL inside one Task opened on the session
 * connection.
 */
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.DAL.SysSet;
using D9.Interface.Model;
using D9.Model.SysSet;
using StructureMap;
using System;
using System.Collections.Generic;

namespace D9.SysSet
{
    [NeedLogin]
    public class BillCodeSet : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["datasource"] = new GDataSource();
        }

        [WebMethod]
        public IResultData SaveData(List<BillCodeSetModel> BillCodeModelList)
        {
            // The container's result object is replaced by the DAL result; the Task is disposed as
            // soon as the save returns.
            IResultData resultData = ObjectFactory.GetInstance<IResultData>();
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                resultData = new BillCodeSetDAL(task).SaveData(BillCodeModelList);
            }
            return resultData;
        }
    }

    [Serializable]
    public class GDataSource : DbPagerDataSource
    {
        public GDataSource() : base(SessionManager.ConnectionString)
        {
        }
        /// <summary>
        /// 处理查询。
        /// </summary>
        protected override System.Data.DataTable DoQuery(DbHelper dbHelper)
        {
            dbHelper.AddParameter("@pageNo", base.queryParams.GetValue<int>("PageNo", 1));
            // where 1=1 lets each group filter below start with and.
            string sql = " SELECT b.*,bp.BillName FROM SS_BillCodeSet b\r\n INNER JOIN dbo.PD_BillType bp ON b.BillTypeID = bp.BillTypeID where 1=1";
            // billtype selects one group of BillTypeID values and defaults to 1. Any value outside
            // 1–5 adds no filter, so every row comes back; for example, 5 keeps only IDs 600 and
            // 602.
            switch (base.queryParams.GetValue<int>("billtype", 1))
            {
                case 1:
                    sql += " and b.BillTypeID in (200,201,202)";
                    break;
                case 2:
                    sql += " and b.BillTypeID in ( 100,101,102)";
                    break;
                case 3:
                    sql += " and b.BillTypeID in (301,302,303,304,305,306,307,308,309,310)";
                    break;
                case 4:
                    sql += " and b.BillTypeID in (401,402,403,404,405,406,501,502,503,504,507,508)";
                    break;
                case 5:
                    sql += " and b.BillTypeID in (600,602)";
                    break;
            }

            return dbHelper.ExecuteSQL(sql);
        }
    }
}
