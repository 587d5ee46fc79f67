/*
 * Serves the serial-number trace query page. InitializeContext copies property and
 * storage-location settings into the page Context and sizes the grid, GetSysPlan gives default
 * criteria, and DataSource runs UP_PD_SeriesNumStalkQuery for one page of rows. As in the goods
 * ledger report, a ClickFlag key in the page parameters marks a submitted query; without it the
 * pager gate returns false and the query panel is shown.
 */
using System;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using Galbenia.Task;
using D9.Model;
using D9.Interface.Model;
using D9.BLL;
using StructureMap;
using D9.BLL.SysSet;
using System.Data;

namespace D9.Report.Stock
{
    /// <summary>
    /// 序列号追溯单查询
    /// </summary>
    public class SeriesNumStalkQuery : ReportParent
    {
        /// <summary>
        /// Settings are copied first, then IniForm sets the query flag and the grid width.
        /// </summary>
        public override void InitializeContext()
        {

            this.Context["Ppt1Caption"] = ConfigData.GeteValue<string>(ConfigKey.Ppt1Caption, "属性一"); //属性一标题
            this.Context["Ppt2Caption"] = ConfigData.GeteValue<string>(ConfigKey.Ppt2Caption, "属性二"); //属性二标题
            // PropertyM and HasWhsPt fall back to 0 here when they are not configured.
            this.Context["PropertyM"] = ConfigData.GeteValue<int>(ConfigKey.PropertyM, 0);  //启用属性 --key：PropertyM
            this.Context["HasWhsPt"] = ConfigData.GeteValue<int>(ConfigKey.HasWhsPt, 0); //是否启用货位

            IniForm();
        }

        public override IPagerDataSource DataSource(string conString)
        {
            // The gate returns true only when the request carries ClickFlag.
            return new GridSpPagerSource(pageParams, (param, task) =>
            {
                return param.ContainsKey("ClickFlag");
            }, (param, task) =>
            {
                IResultData data = ObjectFactory.GetInstance<IResultData>();
                task.AddParameter("@PageNo", param.GetValue<int>("PageNo", 1));
                task.AddParameter("@PageSize", param.GetValue<int>("PageSize", 15));
                // The default start is the first of the current month as "yyyy-MM-dd": on the
                // 17th, AddDays(-17 + 1) steps back 16 days. Both dates are sent as fixed-format
                // strings.
                task.AddParameter("@BillStartDate", param.GetValue<string>("BillStartDate", DateTime.Now.Date.AddDays(-DateTime.Now.Day + 1).ToString("yyyy-MM-dd")));
                task.AddParameter("@BillEndDate", param.GetValue<string>("BillEndDate", DateTime.Now.Date.ToString("yyyy-MM-dd")));
                task.AddParameter("@GoodsTypeID", param.GetValue<int>("GoodsTypeID", 0));
                task.AddParameter("@WhsID", param.GetValue<string>("WhsID", ""));
                task.AddParameter("@BtypeID", param.GetValue<string>("BtypeID", ""));
                task.AddParameter("@DeptID", param.GetValue<string>("DeptID", ""));
                task.AddParameter("@ElyID", param.GetValue<string>("ElyID", ""));
                task.AddParameter("@WhsPtNameMatch", param.GetValue<int>("WhsPtNameMatch", 0));
                task.AddParameter("@WhsPtName", param.GetValue<string>("WhsPtName", ""));
                task.AddParameter("@GoodsNoMatch", param.GetValue<int>("GoodsNoMatch", 0));
                task.AddParameter("@GoodsNo", param.GetValue<string>("GoodsNo", ""));
                task.AddParameter("@GoodsNameMatch", param.GetValue<int>("GoodsNameMatch", 0));
                task.AddParameter("@GoodsName", param.GetValue<string>("GoodsName", ""));
                task.AddParameter("@SeriesNumMatch", param.GetValue<int>("SeriesNumMatch", 0));
                task.AddParameter("@SeriesNum", param.GetValue<string>("SeriesNum", ""));
                // BillType defaults to 1, the same value GetSysPlan sets.
                task.AddParameter("@BillType", param.GetValue<int>("BillType", 1));
                task.AddParameter("@OperatorID", SessionManager.UserID);
                task.AddParameter("@IsHistory", param.GetValue<int>("IsHistory", 0));

                // The single result table becomes the page data without further processing.
                var table = task.ExecuteProcedure("UP_PD_SeriesNumStalkQuery");

                data.Data = table;
                return data;
            });
        }

        public override void InitializeQuery(Task task)
        {

        }

        /// <summary>
        /// QueryFlag is true on a first load, when there is no ClickFlag. The grid then gives up
        /// 240 of the width held in DefaultWidth, which must already be in Context. With a
        /// DefaultWidth of 1200 the grid is 960 before a query and 1200 after.
        /// </summary>
        private void IniForm()
        {
            bool clickFlag = !this.pageParams.ContainsKey("ClickFlag");
            this.Context["QueryFlag"] = clickFlag;
            this.Context["GridWidth"] = Convert.ToInt32(this.Context["DefaultWidth"]) - (clickFlag ? 240 : 0);
        }

        public override IHashObject GetSysPlan()
        {
            IHashObject obj = new HashObject();
            obj["BillStartDate"] = DateTime.Now.Date.AddDays(-DateTime.Now.Day + 1);  //查询开始时间设为当月月初
            obj["BillEndDate"] = DateTime.Now.Date;  //查询结束时间为当天日期
            obj["GoodsNoMatch"] = 1;
            obj["BillType"] = 1;
            obj["WhsPtNameMatch"] = 0;
            obj["GoodsNameMatch"] = 0;
            obj["SeriesNumMatch"] = 0;
            return obj;
        }
        protected override int GetMenuId()
        {
            return (int)EnumLocalMenuCode.SeriesNumStalkQuery;
        }
    }
}
