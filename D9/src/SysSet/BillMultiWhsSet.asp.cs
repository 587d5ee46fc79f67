/*
 * Gives the grid a BMDataSource that reads SS_BillMultiWhsSet rows with their bill names, filtered
 * by the "billtype" category. SaveData writes the edited rows back through BillMultiWhsSetDAL
 * inside a Task opened on the session connection string, and returns the DAL's result.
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
    /// <summary>
    /// Multi-warehouse settings per bill type. Saving uses one Task, the same way BillCodeSet does.
    /// </summary>
    [NeedLogin]
    public class BillMultiWhsSet : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["datasource"] = new BMDataSource();
        }

        [WebMethod]
        public IResultData SaveData(List<BillMultiWhsSetModel> BillCodeModelList)
        {
            IResultData resultData = ObjectFactory.GetInstance<IResultData>();
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                // The IResultData resolved above is replaced here, so the caller gets only what
                // the DAL returns.
                resultData = new BillMultiWhsSetDAL(task).SaveData(BillCodeModelList);
            }
            return resultData;
        }
    }

    [Serializable]
    public class BMDataSource : DbPagerDataSource
    {
        /// <summary>
        /// The connection string is read from the session that builds this source.
        /// </summary>
        public BMDataSource() : base(SessionManager.ConnectionString)
        {
        }
        /// <summary>
        /// 处理查询。
        /// </summary>
        protected override System.Data.DataTable DoQuery(DbHelper dbHelper)
        {
            // PageNo defaults to 1 when the query parameters lack it.
            dbHelper.AddParameter("@pageNo", base.queryParams.GetValue<int>("PageNo", 1));
            // The INNER JOIN drops settings rows whose BillTypeID has no PD_BillType row. "where
            // 1=1" lets every case below append its filter with " and".
            string sql = " SELECT b.*,bp.BillName FROM SS_BillMultiWhsSet b\r\n INNER JOIN dbo.PD_BillType bp ON b.BillTypeID = bp.BillTypeID where 1=1";
            // These categories differ from bill numbering: 3 covers only 301, 303, 304, 309 and
            // 310, and 4 is 600 alone. The default is 1 (sales). Any other value adds no filter.
            switch (base.queryParams.GetValue<int>("billtype", 1))
            {
                case 1:
                    sql += " and b.BillTypeID in (200,201,202)";
                    break;
                case 2:
                    sql += " and b.BillTypeID in ( 100,101,102)";
                    break;
                case 3:
                    sql += " and b.BillTypeID in (301,303,304,309,310)";
                    break;
                case 4:
                    sql += " and b.BillTypeID in (600)";
                    break;
            }

            return dbHelper.ExecuteSQL(sql);
        }
    }
}
