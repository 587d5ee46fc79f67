/*
 * Serves the bill print settings page. Initialize gives the grid a BillPrintSetSource listing
 * print options per bill type, and doSavePrintSetInfo passes one export print count, together with
 * the edited rows, to BillPrintSetBLL.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.SysSet;
using D9.Interface.Model;
using D9.Model.SysSet;
using StructureMap;
using System;
using System.Collections.Generic;
using System.Data;

namespace D9.SysSet
{
    [NeedLogin]
    public class BillPrintSet : Page
    {
        /// <summary>
        /// Print settings logic from the StructureMap container, created along with each page
        /// instance.
        /// </summary>
        BillPrintSetBLL BLL = ObjectFactory.GetInstance<BillPrintSetBLL>();
        public override void Initialize()
        {
            base.Initialize();
            Context["billsource"] = new BillPrintSetSource();
        }
        [WebMethod]
        public IResultData doSavePrintSetInfo(int ExportRecordPrintCount, List<BillPrintSetModel> data)
        {
            return BLL.doSavePrintSetInfo(ExportRecordPrintCount, data);
        }

    }

    /// <summary>
    /// drawsheet抽屉表数据源。
    /// </summary>
    [Serializable]
    public class BillPrintSetSource : DbPagerDataSource
    {
        public BillPrintSetSource():base(SessionManager.ConnectionString){}
        /// <summary>
        /// 处理查询。
        /// </summary>
        protected override DataTable DoQuery(DbHelper dbHelper)
        {
            // The category label comes from BillTypeID ranges; for example, 205 falls in 200–299.
            // ID 0 is a batch-operation row whose name the CASE supplies, since the LEFT JOIN
            // keeps rows with no matching bill type. IDs of 700 and above, and 311, are left out,
            // and IDs 1–99 get a null category.
            string sql = "SELECT \r\n" +
                        "CASE WHEN p.BillTypeID>=100 AND p.BillTypeID<200 THEN '采购类' \r\n" +
                        " WHEN p.BillTypeID>=200 AND p.BillTypeID<300 THEN '销售类' \r\n" +
                        " WHEN p.BillTypeID>=300 AND p.BillTypeID<400 THEN '仓储类' \r\n" +
                        " WHEN p.BillTypeID>=400 AND p.BillTypeID<600 THEN '财务类'  \r\n" +
                        " WHEN p.BillTypeID>=600 AND p.BillTypeID<700 THEN '会员类'  \r\n" +
                        " when p.BillTypeID=0 then '批量操作'\r\n"+
                        "END AS billcategories,p.BillTypeID,\r\n" +
                        "case  when p.BillTypeID=0 then '批量操作' else  BillName end as BillName,NewStatusPrint,SaveStatusPrint,PostStatusPrint,AfterSavePrint,AfterPostPrint,PrintCount,ExportRecordPrintCount FROM " +
                        " SS_BillPrintSet p\r\n" +
                        "LEFT JOIN dbo.PD_BillType b ON p.BillTypeID = b.BillTypeID\r\n" +
                        "WHERE p.BillTypeID<700 and p.BillTypeID<>311 order by BillTypeID";

            return dbHelper.ExecuteSQL(sql);
        }
    }
}
